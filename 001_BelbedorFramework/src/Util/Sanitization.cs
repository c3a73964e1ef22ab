/*
 * Checks and cleans strings with a fixed table of regular expressions chosen by the Pattern enum.
 * Validate and ValidateTo test whether the pattern occurs anywhere in the input, while Sanitize
 * replaces each occurrence with nothing, a space, or its HTML-encoded text.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using System.Web;

namespace Belbedor.Framework.Util
{
	public class Sanitization
	{
		public enum Pattern
		{
			Alpha,
			DomainAndUser,
			SqlComment,
			SqlMetaCharacters
		}

		public enum Replacement
		{
			Remove,
			Space,
			HtmlEscape
		}

		private static readonly Dictionary<Pattern, Regex> _patterns = new Dictionary<Pattern, Regex>()
		{
			{Pattern.Alpha, new Regex(@"[a-zA-Z]+")},
			{Pattern.DomainAndUser, new Regex(@"[a-zA-Z/]{3,}")},
			{Pattern.SqlComment, new Regex("--|/\\*")},
			{Pattern.SqlMetaCharacters, new Regex("\\%3D|=|\\-\\-|/\\*|\\%3B|;|@@")}
		};

		public static bool Validate(string expression, Pattern pattern)
		{
			// IsMatch looks for a match anywhere, so "1a2" passes Alpha; a null expression throws.
			return _patterns[pattern].IsMatch(expression);
		}

		public static bool Validate(string expression, Pattern pattern, 
			int lowerLength, int upperLength)
		{
			// Both bounds are inclusive: with 3 and 5, lengths 3 through 5 go on to the pattern
			// check.
			if (expression.Length >= lowerLength && expression.Length <= upperLength)
				return Validate(expression, pattern);

			return false;
		}

		public static T ValidateTo<T>(string expression, Pattern pattern)
		{
			if (!Validate(expression, pattern))
				return default(T);

			var converter = System.ComponentModel.TypeDescriptor.GetConverter(typeof(T));

			// Any conversion failure is swallowed and reported as default(T), the same as a failed
			// pattern match.
			try
			{
				return (T)converter.ConvertFromString(expression);
			}
			catch
			{
				return default(T);
			}
		}

		public static string Sanitize(string expression, Pattern pattern)
		{
			return Sanitize(expression, pattern, Replacement.Remove);
		}

		public static string Sanitize(string expression, Pattern pattern, Replacement replacement)
		{
			return _patterns[pattern].Replace(
				expression, 
				match =>
				{
					switch (replacement)
					{
						case Replacement.Space:
							return " ";
						case Replacement.HtmlEscape:
							return HttpUtility.HtmlEncode(match.Value);
						default:
							return string.Empty;
					}
				});
		}
	}
}
