/*
 * Loads a packed sheet file made of two 32-bit sizes, then that many PNG bytes, then UTF-8 XML.
 * load turns the PNG into a TrollTexture registered under the sheet key and parses the XML.
 * xml_link looks for sprites elements, and create_sprites_from_xmlnode builds one SpriteModel per
 * sprite, sized in grid cells. Each model is registered with Sprite.add_m as key.name, together
 * with its animations.
 */
using System;
using System.IO;
using System.Xml.Linq;
using System.Text;

using Microsoft.Xna.Framework;

namespace welleren.troll
{
	public class SpriteSheet
	{
		TrollTexture texture = null;
		string key = ""; // sheet name

		public SpriteSheet(string filename, string key)
		{
			this.key = key;

			// The file name is taken relative to Troll.path_res.
			System.IO.FileStream fs = new System.IO.FileStream(Troll.path_res + filename, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
			System.IO.BinaryReader br = new System.IO.BinaryReader(fs);
			// BinaryReader reads both sizes little-endian.
			int png_size = br.ReadInt32(); // first 4 bytes = texture size
			int xml_size = br.ReadInt32(); // following 4 bytes = xmldata size (string)

			byte[] texdata = new byte[png_size];
			byte[] xmldata = new byte[xml_size];
			fs.Read(texdata, 0, texdata.Length); // read the png file to create the texture later
			fs.Read(xmldata, 0, xmldata.Length); // read the xml data; depends on what is written back by sprite formater
			fs.Close();

			string xml = System.Text.Encoding.UTF8.GetString(xmldata);
			
			fs.Close();

			this.load(texdata, xml);
		}

		public void load(byte[] buffered_png, String xml)
		{
			System.Console.WriteLine("load " + key+"   "+Troll.path_res);
			System.IO.MemoryStream mfs = new System.IO.MemoryStream(buffered_png);
			// The texture registry rejects a second sheet with the same key.
			this.texture = new TrollTexture(key, mfs);
			mfs.Close();

			XDocument basenode = XDocument.Parse(xml);			
			// An XDocument has a single root element, so this loop runs once.
			foreach (XNode node in basenode.Elements())
			{
				XElement node_root = XElement.Parse(node.ToString());				
				XName name = node_root.Name;
				this.xml_link(node);				
			}
		}

		public void xml_link(XNode node)
		{
			XElement node_root = XElement.Parse(node.ToString());

			// Descendants searches all depths, so a sprites element is found wherever it is
			// nested.
			foreach (var elt in node_root.Descendants())
			{
				if (elt.Name== "sheet_infos")
				{
					int gx = XMLParser.get_xmlattr_int(elt,"gx",32);
					int gy = XMLParser.get_xmlattr_int(elt,"gy",32);
					uint key = XMLParser.get_xmlattr_uint(elt, "key", 0);
				}
				else
				if (elt.Name=="sprites")
				{
					this.create_sprites_from_xmlnode(elt);
				}
			}            
        }

		public void create_sprites_from_xmlnode(XElement basenode)
		{
			foreach (var elt in basenode.Descendants())
			{
				if (elt.Name == "sprite")
				{
					string name = XMLParser.get_xmlattr(elt, "name");
					int x = XMLParser.get_xmlattr_int(elt, "x", 0);
					int y = XMLParser.get_xmlattr_int(elt, "y", 0);
					// Size defaults to one cell, and cells default to 32 pixels.
					int w = XMLParser.get_xmlattr_int(elt, "w", 1);
					int h = XMLParser.get_xmlattr_int(elt, "h", 1);
					int gx = XMLParser.get_xmlattr_int(elt, "gx", 32);
					int gy = XMLParser.get_xmlattr_int(elt, "gy", 32);

					// Grid values become pixels: x = 2, y = 1, w = 1, h = 2 with 32-pixel cells
					// gives the rectangle 64, 32, 32, 64.
					SpriteModel model = new SpriteModel(this.texture, x * gx, y * gy, w * gx, h*gy);

					string model_name = this.key + "." + name;
					Sprite.add_m(model_name, model);

					foreach (var current_node in elt.Descendants())
					{
						if (current_node.Name=="animations")
						{
							// Every element below animations is read as an animation; missing
							// attributes come back as empty strings.
							foreach (var current_animation_node in current_node.Descendants())
							{
								string anim_name = XMLParser.get_xmlattr(current_animation_node, "name");
								string lineframes = XMLParser.get_xmlattr(current_animation_node, "lineframes");
								string rowframes = XMLParser.get_xmlattr(current_animation_node, "rowframes");
								string singleframes = XMLParser.get_xmlattr(current_animation_node, "frames");
								float framerate = XMLParser.get_xmlattr_float(current_animation_node, "framerate", 0);
								bool animate = XMLParser.get_xmlattr_bool(current_animation_node, "animate", true);


								Animation anim = new Animation(anim_name);
								anim.set_data(framerate);
								anim.get_xml_line_frames(this.texture, lineframes, rowframes, singleframes, x * gx, y * gy, w * gx, h * gy, gx, gy);
								// A repeated animation name within one sprite throws.
								model.add_animations(anim, anim_name);
							}
						}
					}
				}
			}
		}
	}   
}
