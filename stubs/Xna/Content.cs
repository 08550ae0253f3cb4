// Stand-in for XNA 3.1's Microsoft.Xna.Framework.Content.ContentManager: makes blank engine assets itself and reads other types from XNA's XML content layout (<root>/<asset>.xml).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager
    {
        private readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
        {
            RootDirectory = "";
        }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            lock (loaded)
            {
                object asset;
                if (!loaded.TryGetValue(assetName, out asset))
                {
                    asset = Make(typeof(T), assetName);
                    loaded.Add(assetName, asset);
                }
                return (T)asset;
            }
        }

        private object Make(Type type, string assetName)
        {
            if (type == typeof(Texture2D))
            {
                // Every texture is a blank 64 by 64 named after its asset, whatever its real size.
                return new Texture2D(64, 64, assetName);
            }
            if (type == typeof(Model))
            {
                return new Model();
            }
            if (type == typeof(SpriteFont))
            {
                return new SpriteFont();
            }
            if (type == typeof(Effect))
            {
                return new Effect();
            }
            if (type == typeof(SoundEffect))
            {
                return new SoundEffect();
            }
            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory, assetName + ".xml");
            return Read(type, XDocument.Load(path).Root.Element("Asset"));
        }

        private static object Read(Type type, XElement element)
        {
            if (type == typeof(string))
            {
                return element.Value;
            }
            if (type == typeof(TimeSpan))
            {
                return XmlConvert.ToTimeSpan(element.Value);
            }
            if (type.IsPrimitive)
            {
                return Convert.ChangeType(element.Value, type, CultureInfo.InvariantCulture);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (XElement item in element.Elements("Item"))
                {
                    list.Add(Read(type.GetGenericArguments()[0], item));
                }
                return list;
            }
            // XNA reads compiled content. Here the requested type decides what is built, and the
            // XML's Type attribute is not read. Child elements fill public fields first, then
            // properties of the same name, and unknown names are skipped.
            object result = Activator.CreateInstance(type, true);
            foreach (XElement child in element.Elements())
            {
                string name = child.Name.LocalName;
                FieldInfo field = type.GetField(name);
                if (field != null)
                {
                    field.SetValue(result, Read(field.FieldType, child));
                    continue;
                }
                PropertyInfo property = type.GetProperty(name);
                if (property != null)
                {
                    property.SetValue(result, Read(property.PropertyType, child));
                }
            }
            return result;
        }
    }
}
