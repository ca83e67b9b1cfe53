// The name the HTML converter uses for the attribute parser of HtmlAttribute.
global using HtmlParser = HtmlAttribute;
