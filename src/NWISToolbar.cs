/*
 * Defines an ArcMap toolbar, registered in ArcMap's command bar category, that holds a single
 * item: the GetNWISSites command, referenced by its ProgID.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ADF.BaseClasses;
using ESRI.ArcGIS.SystemUI;
using ESRI.ArcGIS.Framework;
using ESRI.ArcGIS.ArcMapUI;

namespace NWISWebExtension{
	[Guid("A5AB0BF0-130C-47A0-A278-928CD2A6E699")]
	public class NWISToolbar : IToolBarDef{
		public NWISToolbar(){
		}
		#region ToolBar Registration
		[ComRegisterFunction()]
		static private void Reg(string regKey){
			MxCommandBars.Register(regKey);
		}

		[ComUnregisterFunction()]
		static private void Unreg(string regKey){
			MxCommandBars.Unregister(regKey);
		}
		#endregion

		#region IToolBarDef Members

		public void GetItemInfo(int pos, IItemDef itemDef){
			// ItemCount reports 1, so ArcMap asks only for position 0; adding a button needs both
			// a new case here and a higher count.
			switch(pos){
			  case 0:
				itemDef.ID = "NWISWebExtension.GetNWISSites";
				itemDef.Group = false;
		        break;
		       
			}
		}

		public string Caption{
			get{
				return "USGS NWISWeb Tools";
			}
		}

		public string Name{
			get{	
				return "NWISWebToolBar";
			}
		}

		public int ItemCount{
			get{ 
				return 1;
			}
		}

		#endregion
	}


}
