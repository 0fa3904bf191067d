/*
 * Adds to the standard exception a suggested action and help text that callers can show alongside
 * the message. The shorter constructors all chain down to the one that stores both.
 * EtiVoConfigException fixes the action to advice about the settings file.
 */
using System;
using EtiVo.Lib;

namespace EtiVo.Service
{
	
	/// <summary>
	/// An exception carrying a suggested action and help text.
	/// </summary>
	internal class EtiVoException : Exception
	{
		private string	m_action = string.Empty;
		private string  m_help = string.Empty;
	
		/// <summary>
		/// Create an EtiVoException
		/// </summary>
		internal EtiVoException (string message, string action, string help, Exception inner) : base (message, inner)
		{
			// Stored as passed with no null check: the (message, action) constructor passes null
			// help, so Help can return null even though the field starts empty.
			m_action = action;
			m_help = help;
		}
	
	
		/// <summary>
		/// Create an EtiVoException with only an action
		/// </summary>
		internal EtiVoException (string message, string action, Exception inner) : this (message, action, string.Empty, inner)
		{
		}


		/// <summary>
		/// Create an EtiVoException without an inner exception
		/// </summary>
		internal EtiVoException (string message, string action, string help) : this (message, action, help, null)
		{
		}


		/// <summary>
		/// Create an EtiVoException without an inner exception, help.
		/// </summary>
		internal EtiVoException (string message, string action) : this (message, action, (string) null)
		{
		}


		/// <summary>
		/// Create an EtiVoException, without an action
		/// </summary>
		internal EtiVoException (string message, Exception inner) :  this (message, string.Empty, inner)
		{
		}

		
		/// <summary>
		/// Create an EtiVoException without an action, help and inner exception
		/// </summary>
		internal EtiVoException (string message) : this (message, (Exception) null)
		{
		}


		internal string Action {
			get {return m_action;}
		}


		internal string Help {
			get {return m_help;}
		}
	}
	
	
	internal class EtiVoConfigException : EtiVoException
	{
		/// <summary>
		/// Shared by both constructors so every config error suggests the same action; Help ends up
		/// null from the message-only constructor and empty from the one taking an inner exception.
		/// </summary>
		private const string sConfigAction = "Make sure your Settings.XML file is a valid XML, or delete it and start from scratch by running EtiVo configuration.";


		internal EtiVoConfigException (string message) : base (message, sConfigAction)
		{
		}

		internal EtiVoConfigException (string message, Exception inner) : base (message, sConfigAction, inner)
		{
		}
	}

}
