/*
 * Side-menu entry that can open a page type or run an action, and is grouped by category.
 */
using System;
using DorroLix.ViewModels;

namespace DorroLix.Models
{
    public class NavigationMenuItem
    {

        public NavigationMenuItem()
        {

        }
        public string Title { get; set; }
        /// <summary>
        /// Computed on every read. An entry with neither a page nor an action shows as disabled.
        /// </summary>
        public bool IsEnabled { get { return Page != null || Action != null; } }

        public Type Page { get; set; }

        public Action Action { get; set; }

        public Category Category { get; set; }
    }
}
