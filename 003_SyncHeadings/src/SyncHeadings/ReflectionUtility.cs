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
            Expression body = propertyExpression.Body;
            var conversion = body as UnaryExpression;
            if (conversion != null)
            {
                body = conversion.Operand;
            }
            return ((MemberExpression)body).Member.Name;
        }
    }
}
