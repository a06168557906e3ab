using System;

/// <summary>
/// The order in which a script runs relative to others; lower runs earlier.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class ScriptOrder : Attribute
{
	private readonly int _order;

	public ScriptOrder(int order)
	{
		_order = order;
	}

	public int Order
	{
		get { return _order; }
	}
}
