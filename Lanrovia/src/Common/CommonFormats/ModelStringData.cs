using System.Collections.Generic;

namespace Lanrovia.Common.CommonFormats
{
    public enum MchaLanguageID
    {
        Japanese,
        English,
    }

    /// <summary>
    /// A text of a model file in one language.
    /// </summary>
    public class ModelStringData
    {
        public MchaLanguageID LanguageID { get; set; }
        public string Text { get; set; }

        public ModelStringData(MchaLanguageID languageID, string text)
        {
            LanguageID = languageID;
            Text = text;
        }

        /// <summary>
        /// The text in the language, or "" when the list has none.
        /// </summary>
        public static string GetText(MchaLanguageID languageID, List<ModelStringData> texts)
        {
            ModelStringData s = texts.Find(t => t.LanguageID == languageID);
            return s == null ? "" : s.Text;
        }
    }
}
