/*
 * Holds a starts and ends DateTime pair, each default(DateTime) until set.
 */
using System;
using Zenmetor.Localization;

namespace Game
{
	public class PatchState
	{
		public DateTime starts;
		public DateTime ends;
	}
}
