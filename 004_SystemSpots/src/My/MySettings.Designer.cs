using System;
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using Microsoft.VisualBasic;

namespace System_Spots.My
{

	[EditorBrowsable(EditorBrowsableState.Advanced)]
	[GeneratedCode("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "10.0.0.0")]
	internal sealed class MySettings : ApplicationSettingsBase
	{

		private static bool addedHandler;

		private static object addedHandlerLockObject = new object();

		[DebuggerNonUserCode()]
		[EditorBrowsable(EditorBrowsableState.Advanced)]
		private static void AutoSaveSettings(object sender, EventArgs e)
		{
			if (MyProject.Application.SaveMySettingsOnExit) {
				MySettings.Default.Save();
			}
		}

		[DebuggerNonUserCode()]
		public MySettings() : base()
		{
		}

		private static MySettings defaultInstance = ((MySettings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new MySettings())));

		public static MySettings Default {
			get {

				if (!addedHandler) {

					lock (addedHandlerLockObject) {
						if (!addedHandler) {
							MyProject.Application.Shutdown += AutoSaveSettings;
							addedHandler = true;
						}
					}
				}
				return defaultInstance;
			}
		}
	}
}
