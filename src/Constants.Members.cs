using UnityEngine;

static partial class Constants
{
	public const string CODE_GOLD = "gold";
}
