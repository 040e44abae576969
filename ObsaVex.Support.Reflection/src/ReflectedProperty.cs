/*
 * Turns a lambda like () => item.Count into the accessed member's name, bare or prefixed with its
 * declaring type's full name, through one shared helper that unwraps the lambda body.
 */
using System;
using System.Linq.Expressions;

namespace ObsaVex.Support.Reflection
{
	public static class ReflectedProperty
	{
		public static String GetName<T>(Expression<Func<T>> property)
		{
			return GetMemberInfo(property).Member.Name;
		}

		public static String GetFullName<T>(Expression<Func<T>> property)
		{
			var memberExpression = GetMemberInfo(property);
			var declaringType = memberExpression.Member.DeclaringType;
			if (declaringType == null)
				throw new NullReferenceException("DeclaringType");

			return declaringType.FullName + "." + memberExpression.Member.Name;
		}

		private static MemberExpression GetMemberInfo(Expression method) {
			var lambda = method as LambdaExpression;
			if (lambda == null)
				throw new Exception("method must be of type " + typeof(LambdaExpression).FullName);

			MemberExpression expr;
			switch (lambda.Body.NodeType) {
				// A Convert node wraps the member when it is converted to T, such as an int
				// property boxed for Func<object>.
				case ExpressionType.Convert:
					expr = ((UnaryExpression)lambda.Body).Operand as MemberExpression;
					break;
				case ExpressionType.MemberAccess:
					expr = lambda.Body as MemberExpression;
					break;
				default:
					throw new ArgumentException("method");
			}
			return expr;
		}
	}
}
