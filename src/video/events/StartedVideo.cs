/*
 * Message-bus event for a started or opened video, tagged with a category string.
 */
using Zaltanix.Messaging;

namespace zaltanix.video.events
{
	public struct StartedVideo: IMessageBusEvent
	{
		public string type;

		public StartedVideo( string type )
		{
			this.type = type;
		}
	}
}
