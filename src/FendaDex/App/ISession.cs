/*
 * Exposes a single event for session start; the ad mediator factory takes one.
 */
using System;

namespace FendaDex.App
{
	public interface ISession
	{
		event EventHandler SessionStart;
	}
}
