/*
 * Declares an empty class that has only a parameterless constructor and no behavior.
 */
using Common.UserInput;
using Common.Messages;
using Common.Primitives;
using Common;
using UnityEngine;
using Common.Extensions;

namespace ColoredCrossroads
{
	public class FairyTaleCoulisseHandlerClick
	{
		public FairyTaleCoulisseHandlerClick ()
		{
		}
	}
}
