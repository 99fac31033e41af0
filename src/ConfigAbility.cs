/*
 * Serializable range for one ability, from minValue to maxValue.
 */
using System;

[Serializable]
public class ConfigAbility
{
	public float minValue;
	public float maxValue;
}
