/*
 * Base for data objects that raise change notifications only on real value changes, and that copy
 * properties by reflection into a new instance or an existing one.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace Bueffeln.Dtos
{
    public abstract class DtoBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Equality uses the type's default comparer, so an equal value leaves the field untouched
        /// and raises nothing.
        /// </summary>
        public void RaisePropertyChanged<T>(T newValue, ref T backingField, [CallerMemberName] string propertyName = null) {
			if (EqualityComparer<T>.Default.Equals(backingField, newValue))
                return;
			backingField = newValue;
			
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}

        public DtoBase Copy()
        {
            // The runtime type needs a public parameterless constructor; values are copied
            // shallowly.
            var target = (DtoBase)Activator.CreateInstance(GetType());

            foreach (var propertyInfo in GetType().GetRuntimeProperties())
            {
                propertyInfo.SetValue(target, propertyInfo.GetValue(this));
            }

            return target;
        }
        
        public static void CopyTo<T>(T source, T target) where T : DtoBase
        {
            // Properties come from typeof(T), not the runtime type, so members declared only on
            // subclasses of T are not copied.
            foreach (var propertyInfo in typeof(T).GetRuntimeProperties())
            {
                propertyInfo.SetValue(target, propertyInfo.GetValue(source));
            }
        }
    }
}
