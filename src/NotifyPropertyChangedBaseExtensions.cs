using FFT.Annotations;
using System;
using System.Linq.Expressions;

namespace FFT
{
    public static class NotifyPropertyChangedBaseExtensions
    {
        /// <summary>
        /// Applies FireNotifyPropertyChanged(nameof()) to the underlying NotifyPropertyChangedBase
        /// without the onus of inputing `nameof()` on values tracked.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <typeparam name="R"></typeparam>
        /// <param name="obj">The instance of the NotifyPropertyChangedBase</param>
        /// <param name="expr">The lambda expression to use to convert to extract the property name.</param>
        public static void FireNotifyPropertyChanged<T,R>(this T obj, Expression<Func<T,R>> expr) 
            where T: NotifyPropertyChangedBase
        {   
            // The lambda body must be a plain member access: x => x.Name gives "Name". Any other
            // body throws InvalidCastException. R is inferred from the property type, so no
            // conversion wraps the member.
            obj.InternalFireNotifyPropertyChanged(((MemberExpression)expr.Body).Member.Name);
        }
    }
}
