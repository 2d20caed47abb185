/*
 * Holds three static parameterless callbacks, each starting as an empty delegate so that invoking
 * it without subscribers does nothing.
 */
using System;
using UnityEngine;

public class tGameCenterEvents
{
	#region Delegates
	public delegate void Action();
	#endregion
	
	#region Events
	public static Action fOnAuthenticate 				= delegate {};
	public static Action fOnAchievementsLoad 			= delegate {};
	public static Action fOnAchievementDescriptionsLoad = delegate {};
	#endregion
}
