/*
 * Exposes four dialog functions to Lua scripts. Each function pauses the session, builds a window
 * on the current GUI screen, and hooks both the dialog-response event and the exit button's left
 * click to a handler that unpauses the session. ShowYesNo and ShowPrompt also run a Lua callback
 * string with the dialog's response pushed as context, and they pop that context in a finally
 * block even if the script fails. ShowBriefing and ShowMessage each reuse one cached handler
 * across calls.
 */
namespace Yargis
{
	using Microsoft.Xna.Framework;
	using Microsoft.Xna.Framework.Graphics;
	using NLua;
	using XEL.GUI;
	using XEL.GUI.Controls;
	using Yargis.GUI.Screens;

	public static class LuaGUI
	{
		/// <summary>
		/// Binds each Lua name to the method of the same name through reflection, so renaming one
		/// of these methods breaks its Lua binding.
		/// </summary>
		public static void Register(Lua Lua)
		{
			Lua.RegisterFunction("ShowBriefing", typeof(LuaGUI).GetMethod("ShowBriefing"));
			Lua.RegisterFunction("ShowMessage", typeof(LuaGUI).GetMethod("ShowMessage"));
			Lua.RegisterFunction("ShowPrompt", typeof(LuaGUI).GetMethod("ShowPrompt"));
			Lua.RegisterFunction("ShowYesNo", typeof(LuaGUI).GetMethod("ShowYesNo"));
		}

		/// <summary>
		/// Created on the first call to ShowBriefing and shared by every briefing window after
		/// that, so repeated calls attach the same delegate instead of a new closure each time.
		/// </summary>
		private static ControlEventHandler OnDone;
		private static ControlEventHandler OnDoneShowMessage;
		
		public static Window ShowBriefing()
		{
			Global.Session.Paused = true;
			
			Window briefingWindow = ObjectiveBriefingWindow.Create();
			
			Global.GUI.Screen.Add(briefingWindow);

			if (OnDone == null)
				OnDone = (a) => { Global.Session.Paused = false; };
			
			briefingWindow.Events.OnDialogResponse += OnDone;
			briefingWindow.ExitButton.Events.OnLeftClick += OnDone;

			return briefingWindow;
		}
		
		public static DialogWindow ShowMessage(string message, string title)
		{
			Global.Session.Paused = true;
			
			DialogWindow dialogWindow = DialogWindow.Alert(Global.GUI.Screen, title, message, new Scalar(0.5f, 0), new Scalar(0.5f, 0));
			if (OnDoneShowMessage == null)
				OnDoneShowMessage = (a) => { Global.Session.Paused = false; };
			
			dialogWindow.Events.OnDialogResponse += OnDoneShowMessage;
			dialogWindow.ExitButton.Events.OnLeftClick += OnDoneShowMessage;
			
			return dialogWindow;
		}
		
		public static DialogWindow ShowYesNo(string message, string title, string callback)
		{
			// The callback string is turned into a LuaRunner by conversion at scheduling time and
			// is only run later, when the dialog closes.
			LuaRunner runner = callback;
			
			Global.Session.Paused = true;
			
			DialogWindow dialogWindow = DialogWindow.YesNo(Global.GUI.Screen, title, message, new Scalar(0.5f, 0), new Scalar(0.5f, 0));
			
			ControlEventHandler onDone = null;
			onDone = (a) =>
			{
				Global.Session.Paused = false;
				
				// The Lua callback sees the dialog's response as its caller context, so the script
				// can tell which button was pressed.
				LuaRunner.PushContextCaller(dialogWindow.Response);

				try
				{
					runner.Run();
				}
				finally
				{
					LuaRunner.PopContext();
				}
			};
			
			dialogWindow.Events.OnDialogResponse += onDone;
			dialogWindow.ExitButton.Events.OnLeftClick += onDone;
			
			return dialogWindow;
		}
		
		public static DialogWindow ShowPrompt(string message, string title, string callback)
		{
			LuaRunner runner = callback;
			
			Global.Session.Paused = true;
			
			DialogWindow dialogWindow = DialogWindow.Prompt(Global.GUI.Screen, title, message, new Scalar(0.5f, 0), new Scalar(0.5f, 0));
			
			ControlEventHandler onDone = (a) =>
			{
				Global.Session.Paused = false;
				
				// Unlike ShowYesNo, this pushes the prompt box text along with the response, so
				// the callback also receives what the user typed.
				LuaRunner.PushContext(dialogWindow.Response, dialogWindow.PromptBox.Text);

				try
				{
					runner.Run();
				}
				finally
				{
					LuaRunner.PopContext();
				}
			};
			
			dialogWindow.Events.OnDialogResponse += onDone;
			dialogWindow.ExitButton.Events.OnLeftClick += onDone;
			
			return dialogWindow;
		}
	}
}
