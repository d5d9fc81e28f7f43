/*
 * Base for the view models: change notification, the stored member and club as read-only
 * shortcuts, and two setters that raise PropertyChanged only on a real change.
 */
using DorroLix.API.Models;
using DorroLix.Services;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace DorroLix.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Read through Storage on each access, so a view model sees whatever was stored last.
        /// </summary>
        public User User => Storage.User;
        public Club CurrentLoggedClub => Storage.CurrentLoggedClub;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "") =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>Sets the field; on a change runs onChanged, raises PropertyChanged, then runs onChangedAfter.</summary>
        protected bool SetProperty<T>(ref T field, T value, Action onChanged = null, Action onChangedAfter = null,
            [CallerMemberName] string propertyName = "")
        {
            // Equal values return false and raise nothing, which stops update loops between a
            // binding and its property.
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            onChangedAfter?.Invoke();
            return true;
        }

        /// <summary>Writes the model's property named by the expression and raises the change of the caller.</summary>
        protected bool SetProperty<TModel, T>(TModel model, Expression<Func<TModel, T>> property, T value,
            [CallerMemberName] string propertyName = "")
        {
            // The expression must be a plain property access such as m => m.Nome; anything else
            // fails one of these casts.
            var info = (PropertyInfo)((MemberExpression)property.Body).Member;
            if (EqualityComparer<T>.Default.Equals((T)info.GetValue(model), value))
                return false;
            info.SetValue(model, value);
            // The name raised is the caller's property, not the model's, so the bindings on the
            // view model refresh.
            OnPropertyChanged(propertyName);
            return true;
        }
    }
}
