using Zaltanix.Messaging;

namespace zaltanix.video.events
{
	/// <summary>
	/// Message bus event for playback reaching its end.
	/// </summary>
	public struct EndedVideo: IMessageBusEvent
	{
	}

	/// <summary>
	/// Message bus event for a video whose reward was granted.
	/// </summary>
	public struct RewardedVideo: IMessageBusEvent
	{
	}

	/// <summary>
	/// Message bus event for a video that could not be shown.
	/// </summary>
	public struct FailedVideo: IMessageBusEvent
	{
	}
}
