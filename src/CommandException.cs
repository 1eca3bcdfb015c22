/*
 * Plain Exception subclass offering a message constructor and a parameterless one.
 */
using System;

public class CommandException : Exception
{
	
	public CommandException (String message) : base (message)
	{
	}

	public CommandException ()
	{
	}

}
