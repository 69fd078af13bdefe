using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using CTUtilCLR;

namespace Lanrovia.Common
{
    public static partial class Api
    {
        /// <summary>
        /// Writes each public field of a kind the settings use as one "Name&lt;TAB&gt;value" line;
        /// fields of other kinds (nested setting objects) are left to their own files.
        /// </summary>
        public static void SaveSettingParams(object obj, TextWriter tw)
        {
            foreach (FieldInfo f in obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string text = format(f.FieldType, f.GetValue(obj));
                if (text != null)
                {
                    tw.WriteLine("{0}\t{1}", f.Name, text);
                }
            }
        }

        /// <summary>
        /// Sets the field a "Name&lt;TAB&gt;value" line names; a line naming no field of the object
        /// is skipped (each line is offered to several objects). A value that does not parse throws.
        /// </summary>
        public static void LoadSettingParams(object obj, string line)
        {
            int tab = line.IndexOf('\t');
            if (tab < 0) return;
            FieldInfo f = obj.GetType().GetField(line.Substring(0, tab), BindingFlags.Public | BindingFlags.Instance);
            if (f == null) return;
            object value = parse(f.FieldType, line.Substring(tab + 1));
            if (value != null)
            {
                // On a boxed struct this writes into the box, which the caller casts back.
                f.SetValue(obj, value);
            }
        }

        private static string format(Type t, object v)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            if (t == typeof(string)) return ((string)v ?? "").Replace("\r", "").Replace("\n", "").Replace("\t", " ");
            if (t == typeof(bool) || t == typeof(int) || t.IsEnum) return v.ToString();
            if (t == typeof(float)) return ((float)v).ToString("R", c);
            if (t == typeof(double)) return ((double)v).ToString("R", c);
            if (t == typeof(Point)) { Point p = (Point)v; return p.X + "," + p.Y; }
            if (t == typeof(Size)) { Size s = (Size)v; return s.Width + "," + s.Height; }
            if (t == typeof(SizeF)) { SizeF s = (SizeF)v; return s.Width.ToString("R", c) + "," + s.Height.ToString("R", c); }
            if (t == typeof(Color)) return ((Color)v).ToArgb().ToString(c);
            if (t == typeof(CtVector3D)) { CtVector3D d = (CtVector3D)v; return d.X.ToString("R", c) + "," + d.Y.ToString("R", c) + "," + d.Z.ToString("R", c); }
            return null;
        }

        private static object parse(Type t, string text)
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            string[] p = text.Split(',');
            if (t == typeof(string)) return text;
            if (t == typeof(bool)) return bool.Parse(text);
            if (t == typeof(int)) return int.Parse(text, c);
            if (t.IsEnum) return Enum.Parse(t, text);
            if (t == typeof(float)) return float.Parse(text, c);
            if (t == typeof(double)) return double.Parse(text, c);
            if (t == typeof(Point)) return new Point(int.Parse(p[0], c), int.Parse(p[1], c));
            if (t == typeof(Size)) return new Size(int.Parse(p[0], c), int.Parse(p[1], c));
            if (t == typeof(SizeF)) return new SizeF(float.Parse(p[0], c), float.Parse(p[1], c));
            if (t == typeof(Color)) return Color.FromArgb(int.Parse(text, c));
            if (t == typeof(CtVector3D)) return new CtVector3D(float.Parse(p[0], c), float.Parse(p[1], c), float.Parse(p[2], c));
            return null;
        }

        /// <summary>
        /// The stored shop password's encoding: each character's low four bits are XORed with those
        /// of the key's characters in turn. Applying it again with the same key gives the text back,
        /// and printable text stays printable. An empty key leaves the text as it is.
        /// </summary>
        public static string Encrypt16String(string text, string key)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(key)) return text;
            char[] chars = text.ToCharArray();
            for (int i = 0; i < chars.Length; i++)
            {
                if (chars[i] >= 0x20)
                {
                    chars[i] = (char)(chars[i] ^ (key[i % key.Length] & 0x0F));
                }
            }
            return new string(chars);
        }
    }
}
