/*
 * Event data for a failed ad: an error category plus optional text, which is empty when the
 * one-argument constructor is used.
 */
using UnityEngine;
using System;

public class AdErroMessage : EventArgs
{
	public AdvertErrorType AdvertError { get; private set; }
	public string Message { get; private set; }

	public AdErroMessage (AdvertErrorType advertError) : this(advertError, string.Empty)
	{

	}

	public AdErroMessage (AdvertErrorType advertError, string message)
	{
		AdvertError = advertError;
		Message = message;
	}
}
