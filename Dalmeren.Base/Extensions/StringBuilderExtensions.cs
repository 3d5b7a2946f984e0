using System;
using System.Text;

namespace Dalmeren.Base.Extensions
{
	/// <summary>
	/// Helpers that insert text at the front of a StringBuilder.
	/// </summary>
	public static class StringBuilderExtensions
	{
		/// <summary>
		/// Prepends the specified content to the start of an existing StringBuilder object.
		/// Modifies the original StringBuilder object.
		/// </summary>
		/// <param name="sb">The original StringBuilder</param>
		/// <param name="content">The content to be prepended</param>
		/// <returns>A reference to the modified StringBuilder.</returns>
		public static StringBuilder Prepend(this StringBuilder sb, string content) {
			// A null builder is returned unchanged rather than throwing.
			if (sb == null)
				return sb;
			return sb.Insert(0, content);
		}

		/// <summary>
		/// Prepends a line to the start of an existing StringBuilder object.
		/// Modifies the original StringBuilder object.
		/// </summary>
		/// <param name="sb">The original StringBuilder</param>
		/// <param name="content">The line to be prepended</param>
		/// <returns>A reference to the modified StringBuilder.</returns>
		public static StringBuilder PrependLine(this StringBuilder sb, string content) {
			if (sb == null)
				return sb;
			// The newline goes after the content, so the prepended text becomes its own first
			// line.
			return sb.Insert(0, content + Environment.NewLine);
		}
	}
}
