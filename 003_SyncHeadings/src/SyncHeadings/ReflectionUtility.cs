using System;
using System.Linq.Expressions;

namespace SyncHeadings
{
    internal static class ReflectionUtility
    {
        /// <summary>
        /// The name of the property the expression reads, e.g. "FormShowIcon" for
        /// () => Settings.Default.FormShowIcon.
        /// </summary>
        public static string GetPropertyName<T>(Expression<Func<T>> propertyExpression)
        {
            return ((MemberExpression)propertyExpression.Body).Member.Name;
        }
    }
}
