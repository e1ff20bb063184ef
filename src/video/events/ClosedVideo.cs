/*
 * Message-bus event for a closed video, tagged with a category string.
 */
using Zaltanix.Messaging;

namespace zaltanix.video.events
{
	public struct ClosedVideo: IMessageBusEvent
	{
		public string type;

		public ClosedVideo( string type )
		{
			this.type = type;
		}
	}
}
