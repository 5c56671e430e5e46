/*
 * Shows or hides a single ArcMap toolbar according to whether this extension is enabled. On COM
 * registration the class is added to the ArcMap extension category. Startup keeps the application
 * and runs one handler on both document open and new document events. That handler looks the
 * extension up by its own CLSID and reads its enabled state. Changing State toggles the toolbar
 * directly, and both paths go through showtoolbar, which does nothing until Startup has stored the
 * application.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Framework;
using Microsoft.Win32;
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.ArcMapUI;

namespace NWISWebExtension
{
  #region USGS NWISWeb ArcMap Extension
    [Guid("A1E89A5B-963D-428A-BCB7-80A814CB1175")]
    public partial class NWISWebToolExtension : IExtension, IExtensionConfig
    {    
        private esriExtensionState m_extensionState;
        private IApplication m_mxapp;

        /// <summary>
        /// Held in fields so the delegate instances subscribed in Startup stay referenced by the
        /// extension object.
        /// </summary>
        private IDocumentEvents_OpenDocumentEventHandler openDocumentE;
        private IDocumentEvents_NewDocumentEventHandler newDocumentE;

        public NWISWebToolExtension()
        {
        }

        [System.Runtime.InteropServices.ComRegisterFunction()]
        static void Reg(String regKey)
        {
            // Adds the class under the ArcMap extension component category so ArcMap can find and
            // load it.
            MxExtension.Register(regKey);
        }

        [System.Runtime.InteropServices.ComUnregisterFunction()]
        static void Unreg(String regKey)
        {
            MxExtension.Unregister(regKey);
        }

        #region IExtensionConfig Members

        //Extension State property.
        public esriExtensionState State
        {
            get
            {
                return m_extensionState;
            }
            // Runs when the user toggles the extension. If this happens before Startup, m_mxapp is
            // null and showtoolbar changes nothing.
            set
            {
                m_extensionState = value;
                if (m_extensionState == esriExtensionState.esriESEnabled)
                {
                  showtoolbar(true);
                }
                else
                {
                  showtoolbar(false);
                }
            }
        }

        //Extension Description property.
        public string Description
        {
            get 
            {
                string desc = "USGS NWISWeb Extension\r\n\r\n";
                desc = desc + "This extension provides users with tools to help get information from " + "\r\n" +
                "the USGS NWISWeb website to use in ArcMap. ";
                return desc;
            }
        }

        //Extension ProductName property.
        public string ProductName
        {
            get { return "USGS NWISWeb Extension"; }
        }

        //Called when the extension is shut down.
        public void Shutdown()
        {
        }

        #endregion

        #region IExtension Members

        public string Name
        {
            get { return "NWISWebExtension"; }
        }

        public void Startup(ref object initializationData)
        {
            m_mxapp = (IApplication)initializationData;
            openDocumentE = new IDocumentEvents_OpenDocumentEventHandler(OnOpenDocument);
            // A new document gets the same handler as an opened one, so the toolbar's visibility
            // is set again whenever the document changes.
            newDocumentE = new IDocumentEvents_NewDocumentEventHandler(OnOpenDocument);
            ((IDocumentEvents_Event)m_mxapp.Document).OpenDocument += openDocumentE;
            ((IDocumentEvents_Event)m_mxapp.Document).NewDocument += newDocumentE;
        }

        #endregion

        private void OnOpenDocument()
        {
          //show the toolbar if the extension is enabled in the Extensions window.
          bool show = false;
          if (m_mxapp != null)
          {
            ESRI.ArcGIS.esriSystem.UID extenClass = new ESRI.ArcGIS.esriSystem.UIDClass();
            // Matches the Guid attribute on this class, so the lookup returns the application's
            // loaded instance of this extension.
            extenClass.Value = "{A1E89A5B-963D-428A-BCB7-80A814CB1175}";
            
            // The as cast yields null when no extension is found, and show then stays false.
            ESRI.ArcGIS.esriSystem.IExtensionConfig myExtension = m_mxapp.FindExtensionByCLSID(extenClass) as ESRI.ArcGIS.esriSystem.IExtensionConfig;
            if (myExtension != null)
            {
              if (myExtension.State == ESRI.ArcGIS.esriSystem.esriExtensionState.esriESEnabled)
                show = true;
              else
                show = false;            
            } else
            {
              show = false;
            }
          }
          // When m_mxapp is null, show is still false, but showtoolbar also does nothing in that
          // case.
          showtoolbar(show);
        }

        #region sub
        private void showtoolbar(bool show)
        {
          if (m_mxapp != null) {
            IDocument pDoc = m_mxapp.Document;       

            ESRI.ArcGIS.esriSystem.UID uid = new ESRI.ArcGIS.esriSystem.UIDClass();
            // Must match the toolbar's own registered ID, or Find will not locate it.
            uid.Value = "{A5AB0BF0-130C-47A0-A278-928CD2A6E699}"; //ID of the toolbar
            bool recursive = false;
            bool global = false;
            try 
            {    
              // only show this toolbar if the NWISWeb extension is actually enabled
              ICommandItem cmditem = pDoc.CommandBars.Find(uid, recursive, global);
              // Any exception from Find, the cast or Dock is swallowed by the empty catch, so a
              // toolbar that cannot be found leaves the display unchanged.
              ICommandBar cmdbar = (ICommandBar) cmditem;
              if (show)
                cmdbar.Dock(esriDockFlags.esriDockShow, null);
              else
                cmdbar.Dock(esriDockFlags.esriDockHidden, null);
            }
            catch 
            {
            }
          }
        }

        #endregion
    }
  #endregion
}
