using System;
using System.Collections.Generic;
using Zaltanix.Frameworks.MVC;
using Zaltanix.Lang;
using Zaltanix.Core.Game.Base.Model;
using zaltanix.coreserver.calls.gachas;
using Zenject;
using Newtonsoft.Json.Linq;

namespace Zaltanix.Core.Game.Base.Model.Inbox
{
    /// <summary>
    /// Se debe usar en combinacion con la clase TextType. Ejemplo 
    /// "type":"rewards",
    //	"title": {"translate" : true, "key":"Messages/camp_progression_letter_title" },
    //	       o bien:
    //  "title": {
    //		"translate":false,
    //		"translations":{ 
    //				"es":"Muchos parabienes!",	
    //				"en":"Congrats!"		
    //			     }
    //
    //	},
 
    /// </summary>
    [Serializable]
    public class BodyType
    {
        public TextType                                 text;    
        public GachaPrizesModel[]                       loot;   // Loot has the same structure that gacha prize. Could have been more than one
        /// <summary>
        /// Starts empty, so it is non-null unless the incoming data explicitly sets it to null.
        /// </summary>
        public Dictionary<string, string>               extra = new Dictionary<string, string>(); // Example "id": " < TESTING > " for referral. Don't delete it! FE uses it
    }

    /// <summary>
    /// Inbox message. type keeps the raw string, and GetType maps it onto MessageType.
    /// </summary>
    [Serializable]
    public class Message
    {
        public string           id;
        public string           from;
        public string           type;
        public TextType         title;
        public int              expiration; 
        public BodyType         body;
        public string           gacha;              // Doesn't delete it.FE uses it to open characters!!


        /*Este tipo se puede usar en los casos:
		 *    1) type:rewards
		 *		sin loot: es un regalo, mi wish ha sido concedido
		 *		con loot: package de tiendas, premios misiones, hero refund, 
		 *    2) type:gacha
		 *		se abre el modal del nodo
		 *    3) type:message
		 *		mensaje generico con texto. Para comunicaciones
		 *    4) type:friend_request
		 *		fe abre modal para aceptar friend request. Llama a agenda con accept→ {"id":"friend_request","idFrom":"fsdlfijsdlifj","date":"2015-01-10 20:20:20+3 GMT","accept":1} 
		 *    5) type:message_from
		 *		se manda al fake user
		 */

        /// <summary>
        /// Devuelve en enum el tipo del mensaje, para poder procesarlo segun los casos mencionados mas arriba
        /// </summary>
        /// <returns></returns>
        public MessageType GetType()
        {
            // This hides object.GetType(). A call through an object-typed reference still returns
            // the runtime Type.
            return EnumBaseType.Parse<MessageType>(type);
        }

        /// <summary>
        /// Values run from NONE = 0 to MESSAGE_FROM = 5 in declaration order. Inserting a member
        /// renumbers those after it.
        /// </summary>
        public enum MessageType
        {
            NONE,
            MESSAGE,
            REWARDS,
            GACHA,
            FRIEND_REQUEST,
            MESSAGE_FROM
        }
    }
}
