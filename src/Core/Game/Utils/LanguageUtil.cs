/*
 * Reads the Android device language through Java interop and maps Unity system languages onto the
 * game's smaller set of language codes, with English as the fallback in both steps.
 */
using UnityEngine;

namespace Zaltanix.Core.Game.Utils
{
	// Use as util class
	public class LanguageUtil : MonoBehaviour
	{
		/// <summary>
		/// Works only where the Android Java bridge exists. The default locale's language name is
		/// rendered in English by passing Locale.US, e.g. "Spanish", so the text can match a
		/// SystemLanguage member name.
		/// </summary>
		public static SystemLanguage GetDeviceLanguage()
        {
			// Access device language Java API
			AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
			AndroidJavaObject localeObj = localeClass.CallStatic<AndroidJavaObject>("getDefault");
			AndroidJavaObject locale = localeClass.GetStatic<AndroidJavaObject>("US");
			string deviceLocale = localeObj.Call<string>("getDisplayLanguage", locale);

			Debug.Log ("Android locale detected: " + deviceLocale);

			SystemLanguage language;
			// Enum.Parse is case-sensitive and throws for any name with no matching SystemLanguage
			// member; every such case falls back to English.
			try{
				// Convert Java String language to Unity SystemLanguage
				language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), deviceLocale);
			} catch{
				Debug.Log ("NO SE PUEDE TRASLADAR EL IDIOMA A LOS CODIGOS DE UNITY");
				language = SystemLanguage.English;
			}

			return language;
        }

		/// <summary>
		/// Several languages share one code: Basque and Catalan map to ES, Chinese and
		/// ChineseTraditional both map to ZH_TW while ChineseSimplified maps to ZH, and any
		/// unlisted language maps to EN.
		/// </summary>
		public static LanguageCode GetLanguageCode(SystemLanguage language){
			LanguageCode locale = LanguageCode.EN;

			switch (language){
			case SystemLanguage.Basque:
			case SystemLanguage.Catalan:
			case SystemLanguage.Spanish:
				locale = LanguageCode.ES;
				break;
			case SystemLanguage.German:
				locale = LanguageCode.DE;
				break;
			case SystemLanguage.Russian:
				locale = LanguageCode.RU;
				break;
			case SystemLanguage.French:
				locale = LanguageCode.FR;
				break;
			case SystemLanguage.ChineseSimplified:
				locale = LanguageCode.ZH;
				break;
			case SystemLanguage.Chinese:
				locale = LanguageCode.ZH_TW;
				break;
			case SystemLanguage.ChineseTraditional:
				locale = LanguageCode.ZH_TW;
				break;
			case SystemLanguage.Japanese:
				locale = LanguageCode.JA;
				break;
			default:
				locale = LanguageCode.EN;
				break;
			}

			return locale;
		}
	}
}
