/*
 * Builds the side menu as a fixed list of entries, each with a title, a category and either a page
 * type to open or an action to run.
 */
using DorroLix.Models;
using DorroLix.Views.MainPages.Account;
using DorroLix.Views.MainPages.Agenda;
using DorroLix.Views.MainPages.Canais;
using DorroLix.Views.MainPages.Carteirinha;
using DorroLix.Views.MainPages.Gastos;
using DorroLix.Views.MainPages.MapaCarga;
using DorroLix.Views.MainPages.MinhasAulas;
using DorroLix.Views.MainPages.Notificacoes;
using DorroLix.Views.MainPages.Pousada;
using System.Collections.Generic;
using Xamarin.Forms;

namespace DorroLix.ViewModels.Data
{
    /// <summary>The side menu's entries by category; category 6 is for the club's employees.</summary>
    public static class DataFactory
    {
        /// <summary>
        /// CategoryId numbers the groups 1 to 6; Funcionarios alone is public, so other code can
        /// refer to the employees' category.
        /// </summary>
        static readonly Category Socio = new Category { CategoryId = 1, CategoryTitle = "Sócio" };
        static readonly Category Atividades = new Category { CategoryId = 2, CategoryTitle = "Atividades" };
        static readonly Category Financeiro = new Category { CategoryId = 3, CategoryTitle = "Financeiro" };
        static readonly Category Clube = new Category { CategoryId = 4, CategoryTitle = "Clube" };
        static readonly Category Pousada = new Category { CategoryId = 5, CategoryTitle = "Pousada" };
        public static readonly Category Funcionarios = new Category { CategoryId = 6, CategoryTitle = "Funcionários" };

        /// <summary>
        /// A static list built once and shared by every reader. Carteirinha is the only entry with
        /// an Action: it replaces the whole MainPage instead of opening a page in the detail, so
        /// the side menu is not shown while the card is.
        /// </summary>
        public static List<NavigationMenuItem> DataItems { get; } = new List<NavigationMenuItem>
        {
            new NavigationMenuItem { Title = "Minha conta", Page = typeof(AccountPage), Category = Socio },
            new NavigationMenuItem { Title = "Carteirinha", Action = () => Application.Current.MainPage = new CarteirinhaPage(), Category = Socio },
            new NavigationMenuItem { Title = "Notificações", Page = typeof(NotificationsPage), Category = Socio },
            new NavigationMenuItem { Title = "Minhas aulas", Page = typeof(AulasPage), Category = Atividades },
            new NavigationMenuItem { Title = "Academia", Page = typeof(AcademiaPage), Category = Atividades },
            new NavigationMenuItem { Title = "Meus gastos", Page = typeof(GastosPage), Category = Financeiro },
            new NavigationMenuItem { Title = "Agenda", Page = typeof(AgendaPage), Category = Clube },
            new NavigationMenuItem { Title = "Calendário", Page = typeof(CalendarioPage), Category = Clube },
            new NavigationMenuItem { Title = "Canais de atendimento", Page = typeof(CanaisPage), Category = Clube },
            new NavigationMenuItem { Title = "Fale conosco", Page = typeof(FaleConoscoPage), Category = Clube },
            new NavigationMenuItem { Title = "Pousada", Page = typeof(EscolhaHospedes), Category = Pousada },
            new NavigationMenuItem { Title = "Mapa de carga", Page = typeof(MaterialPage), Category = Funcionarios },
        };
    }
}
