/*
 * Reads XML attributes with fallbacks: a missing or empty attribute gives the default, otherwise
 * the text is parsed, and text that does not parse throws FormatException.
 */
using System;
using System.Xml.Linq;
using Microsoft.Xna.Framework;

namespace welleren.troll
{
    public class XMLParser
    {
		/// <summary>
		/// Floats parse with a dot as the decimal separator, whatever the machine locale.
		/// </summary>
		public static System.Globalization.CultureInfo culture = System.Globalization.CultureInfo.CreateSpecificCulture("en-US");
		
		public static string get_xmlattr(XElement node, string name)
		{
			XAttribute attr = node.Attribute(name);
			if (attr != null) return attr.Value.ToString();
			// Missing attributes read as an empty string.
			return "";
		}

		public static int get_xmlattr_int(XElement node, string name, int def = 0)
		{
			XAttribute attr = node.Attribute(name);
			if (attr != null && attr.Value!="") return int.Parse(attr.Value);
			return def;
		}

		public static uint get_xmlattr_uint(XElement node, string name, uint def = 0)
		{
			XAttribute attr = node.Attribute(name);
			if (attr != null && attr.Value != "") return uint.Parse(attr.Value);
			return def;
		}

		public static float get_xmlattr_float(XElement node, string name, float def = 0)
		{
			XAttribute attr = node.Attribute(name);
			if (attr != null && attr.Value != "") return float.Parse(attr.Value, XMLParser.culture);
			return def;
		}

		public static bool get_xmlattr_bool(XElement node, string name, bool def = true)
		{
			XAttribute attr = node.Attribute(name);
			// Only the exact lowercase words count; True or yes fall back to the default.
			if (attr != null && attr.Value == "false") return false;
				else
			if (attr != null && attr.Value == "true") return true;
			return def;
		}
    }
}
