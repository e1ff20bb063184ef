// Stand-in for the game engine's Android Java bridge (AndroidJavaClass/AndroidJavaObject) and its
// SystemLanguage enum. Off a device it answers the java.util.Locale calls from the machine's
// culture and throws for anything else, as the engine does off Android.
using System;
using System.Globalization;

namespace UnityEngine
{
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch,
        English, Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic,
        Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
        Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown
    }

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    public class AndroidJavaObject : IDisposable
    {
        protected readonly string className;
        private readonly CultureInfo _locale;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className.Replace('.', '/');
            if (!IsLocale) throw Unsupported("new " + className);
        }

        private AndroidJavaObject(CultureInfo locale, bool _)
        {
            className = "java/util/Locale";
            _locale = locale;
        }

        protected bool IsLocale => className == "java/util/Locale";

        /// <summary>getDisplayLanguage gives the language's English name ("Spanish"), as asked with Locale.US.</summary>
        public T Call<T>(string methodName, params object[] args)
        {
            if (_locale == null || methodName != "getDisplayLanguage") throw Unsupported(methodName);
            // The call's arguments are ignored, and the machine's culture stands in for the Java
            // locale.
            string language = _locale.TwoLetterISOLanguageName;
            return (T)(object)(language == "iv" ? "" : new CultureInfo(language).EnglishName);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            if (IsLocale && methodName == "getDefault") return (T)(object)new AndroidJavaObject(CultureInfo.CurrentCulture, true);
            throw Unsupported(methodName);
        }

        public T GetStatic<T>(string fieldName)
        {
            if (IsLocale && fieldName == "US") return (T)(object)new AndroidJavaObject(new CultureInfo("en-US"), true);
            throw Unsupported(fieldName);
        }

        /// <summary>
        /// Nothing is held, so this does nothing. On a device, the engine releases the Java
        /// object's reference here.
        /// </summary>
        public void Dispose() { }

        private Exception Unsupported(string member) => new AndroidJavaException("No Java VM off a device: " + className + "." + member);
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
