using System;
using System.Collections.Generic;
using Zaltanix.Lang;
using UnityEngine;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>
    /// Para mostrar info en el cliente hay que usar: text o title (ambos son del mismo tipo). En ambos
	/// campos puede 
	/// 
	/// Si la key viene con "/", significa que esa key esta en el language file custom. 
	/// Ej: "translate": true, "key":"MESSAGES/camp_progression_letter_body"  en el baasedos llamar a   Language.Get("camp_progression_letter_body","MESSAGES");
	///     En caso contrario................................ en el baasedos llamar a   Language.Get("camp_progression_letter_body") 
	///
    ///	"title" : {"translate" : true, "key":"Messages/camp_progression_letter_title" },

    ///  o bien, puede venir ya con el texto en cada idioma. 
	///	"title" : {"translate" : false,
	///				"translations": { "es":"Mensaje de prgresion de campana", "en":"Camp progression letter" 	}
	///
	///				}

    /// </summary>
    ///
    [System.Serializable]
    public class TextType
    {
        public bool                                     translate;    // indica si hay que traducir o no el mensaje
        public string                                   key;          // es la key de traduccion si translate==true. 
        public Dictionary<string, string>               translations = new Dictionary<string, string>();    // idioma y el texto en caso de translate==false              


        /// <summary>
        /// Returns display text: a Language lookup when translate is true, otherwise the stored
        /// text for the current language.
        /// </summary>
        public string GetText()
        {
            if (translate)
            {
                if (string.IsNullOrEmpty(key))
                {
                    Debug.Log("#InBox# The translation key of the title is empty or null, but the 'translate' field is set to true.");
                    // An empty key is logged and yields an empty string instead of a failed
                    // lookup.
                    return "";
                }

                // El estandar es antes del '/' el nombre del archivo, sin '/' es MESSAGES.
                var sectionName = "MESSAGES";
                var uniqueKey = key;

                // "Messages/camp_title" looks up "camp_title" in section "Messages", and
                // "camp_title" alone uses MESSAGES. Only the first two parts are read, so "a/b/c"
                // looks up "b" in "a".
                string[] splittedKey = key.Split('/');
                if (splittedKey.Length > 1)
                {
                    sectionName = splittedKey[0];
                    uniqueKey = splittedKey[1];
                }

                return Language.Get(uniqueKey, sectionName);
            }
            
            // Keyed by the current language's code in lower case ("en", "es"). If that language is
            // missing, the indexer throws KeyNotFoundException, and no other language is tried.
            return translations[Language.CurrentLanguage().ToString().ToLower()];
        }
    }
}
