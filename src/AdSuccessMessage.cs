/*
 * Event data for a shown ad: whether it was skipped, plus optional text, which is empty when the
 * one-argument constructor is used.
 */
using UnityEngine;
using System;

public class AdSuccessMessage : EventArgs
{
	public bool WasAdSkipped { get; private set; }
	public string Message { get; private set; }

	public AdSuccessMessage (bool wasAdSkipped) : this(wasAdSkipped, string.Empty)
	{

	}

	public AdSuccessMessage (bool wasAdSkipped, string message)
	{
		WasAdSkipped = wasAdSkipped;
		Message = message;
	}
}
