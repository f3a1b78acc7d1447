/*
 * Pairs an interaction command with the moment it happened; neither can change after construction.
 */
using System;

namespace Priteza.WP.ViewModel
{
	public class InteractionEvent
	{
		public InteractionEvent(DateTime time, InteractionCommand iEvent)
		{
			Command = iEvent;
			Time = time;
		}

		public InteractionCommand Command { get; private set; }

		public DateTime Time { get; private set; }
	}
}
