/*
 * Plain Exception subclass offering a message constructor and a parameterless one.
 */
using System;

public class LoginException : Exception
{
	
	public LoginException (String message) : base (message)
	{
	}

	public LoginException ()
	{
	}

}
