/*
 * Walks a control and all its descendants depth first and, through reflection, sets
 * FlatStyle.System on each one that exposes a FlatStyle property; other controls are left as they
 * are.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

namespace EtiVo.Lib.UI
{
	public class SharedUIUtils
	{
		public static void TurnFlat(Control ctrl)
		{
			SetFlat(ctrl);
			foreach(Control child in ctrl.Controls)
			{
				TurnFlat(child);
			}
		}
		private static void SetFlat(object o)
		{
			Type type = o.GetType();
			PropertyInfo prop = type.GetProperty("FlatStyle");
			if(prop != null)
			{
				prop.SetValue(o, FlatStyle.System, null);
			}
		}

		private SharedUIUtils() {}
	}
}
