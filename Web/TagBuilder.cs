using System.Collections.Generic;
using System.Text;

namespace Syvevia.Web
{
    /// <summary>
    /// Provides a facility that composes HTML fragments that mirror an HTML element.
    /// </summary>
    public class TagBuilder
    {
        #region Instance fields

        /// <summary>
        /// Estimated characters per attribute, used only to size the initial buffer.
        /// </summary>
        private const int _size = 30;

        #endregion

        /// <summary>
        /// Default constructor for empty implementation.
        /// </summary>
        public TagBuilder()
        {
        }

        /// <summary>
        /// Renders a self-closing or regular HTML element with stubbed inner HTML.
        /// </summary>
        /// <param name="tag">The title of the HTML element.</param>
        /// <param name="attributes">Attributes to assign to this HTML element.</param>
        /// <param name="tagType">The type of HTML element to create from the example: normal, self-closing, element-only.</param>
        /// <param name="innerHtml">The inner HTML for a non self-closing tag to assign to <paramref name="tag"/>.</param>
        /// <returns>A self-closing or regular HTML element with stubbed inner HTML.</returns>
        /// <remarks>A method overload is provided to pass in a <see cref="StringBuilder"/> instance if appending to another html fragment.</remarks>
        public string Render(string tag, IDictionary<string, string> attributes, TagType tagType, string innerHtml)
        {
            // Capacity is attributes.Count * 30, so 4 attributes reserve 120 characters. The
            // builder grows past this, and zero attributes gives a valid capacity of 0.
            var sb = new StringBuilder(attributes.Count * _size);
            Populate(tag, attributes, tagType, sb, innerHtml);

            return sb.ToString();
        }

        /// <summary>
        /// Renders a self-closing or regular HTML element with stubbed inner HTML.
        /// </summary>
        /// <param name="tag">The title of the HTML element.</param>
        /// <param name="attributes">Attributes to assign to this HTML element.</param>
        /// <param name="tagType">The type of HTML element to create from the example: normal, self-closing, element-only.</param>
        /// <param name="sb">Instance of <see cref="Stringbuilder">StringBuilder</see> to append result to.</param>
        /// <param name="innerHtml">The inner HTML for a non self-closing tag to assign to <paramref name="tag"/>.</param>
        /// <returns>A self-closing or regular HTML element with stubbed inner HTML.</returns>
        /// <remarks>A method overload is provided to pass in a <see cref="StringBuilder"/> instance if appending to another html fragment.</remarks>
        public void Populate(string tag, IDictionary<string, string> attributes, TagType tagType, StringBuilder sb, string innerHtml)
        {
            // Order matters: the begin tag leaves "<tag " unclosed, each attribute ends with a
            // space, and the end tag supplies the closing bracket, as in "<a href="x" >text</a>".
            PopulateWithBeginTag(sb, tag);
            PopulateWithAttributes(sb, attributes);
            PopulateWithEndTag(sb, tag, tagType, innerHtml);
        }

        #region Protected Methods

        /// <summary>
        /// Creates an opening HTML tag.
        /// </summary>
        /// <param name="sb">An instance of <see cref="StringBuilder"/> that will be used to add anchor</param>
        /// <param name="tag">The name of the HTML element.</param>
        protected void PopulateWithBeginTag(StringBuilder sb, string tag)
        {
            sb.Append("<");
            sb.Append(tag);
            // This space separates the name from the first attribute. With no attributes it
            // remains before the bracket, as in "<br />".
            sb.Append(" ");
        }

        /// <summary>
        /// Creates a closing HTML tag.
        /// </summary>
        /// <param name="sb">An instance of <see cref="StringBuilder"/> that will be used to add anchor</param>
        /// <param name="tag">The name of the HTML element.</param>
        /// <param name="tagType">The type of HTML element to create from the example: normal, self-closing, element-only.</param>
        /// <param name="innerHtml">The inner HTML for a non self-closing tag to assign to <paramref name="tag"/>.</param>
        protected void PopulateWithEndTag(StringBuilder sb, string tag, TagType tagType, string innerHtml)
        {
            switch (tagType)
            {
                // Values other than Normal and SelfClosing append nothing, so the output stops
                // after the attributes with no ">".
                default:
                    break;

                case TagType.Normal:
                    sb.Append(">");
                    // Inner HTML is appended verbatim, and a null string appends nothing.
                    sb.Append(innerHtml);
                    sb.Append("</");
                    sb.Append(tag);
                    sb.Append(">");
                    break;

                case TagType.SelfClosing:
                    sb.Append("/>");
                    break;
            }
        }

        /// <summary>
        /// Appends an html attribute to this element.
        /// </summary>
        /// <param Name="sb">An instance of <see cref="StringBuilder"/> that will be used to add anchor</param>
        /// <param Name="attributes">A list of attributes with a key and value pair..</param>
        protected void PopulateWithAttributes(StringBuilder sb, IDictionary<string, string> attributes)
        {
            foreach (var attribute in attributes)
            {
                // Pairs are written in the dictionary's enumeration order, with keys and values
                // appended verbatim.
                sb.Append(attribute.Key);
                sb.Append("=\"");
                sb.Append(attribute.Value);
                sb.Append("\" ");
            }
        }

        #endregion
    }
}
