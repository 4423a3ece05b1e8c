/*
 * Installs itself as the OLE client site of a WinForms WebBrowser the first time the browser
 * starts a navigation. It then tells the ActiveX control that the download-control ambient
 * property changed, and setFlags answers that property with flags that turn off scripts, Java,
 * ActiveX, frame downloads, behaviors and client pull, and set silent and offline mode. The other
 * client-site methods only return 0.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Sylavel.PaperBoy.UI.Interop;
using IOleClientSite=Sylavel.PaperBoy.UI.Interop.IOleClientSite;

namespace Sylavel.PaperBoy.UI
{
    [ComVisible(true)]
    public class WebBrowserController : IOleClientSite
    {
        #region OLE API

        const int DISPID_AMBIENT_DLCONTROL = -5512;

        /// <summary>
        /// The DispId, not the method name, ties this method to the ambient property that the
        /// control reads. The cast is unchecked so it does not throw in a checked context if the
        /// combined flags do not fit in an int.
        /// </summary>
        [DispId(DISPID_AMBIENT_DLCONTROL)]
        public int setFlags()
        {
            return unchecked((int)(DLCTL.NO_SCRIPTS | DLCTL.NO_JAVA | DLCTL.NO_RUNACTIVEXCTLS | DLCTL.NO_DLACTIVEXCTLS | DLCTL.NO_FRAMEDOWNLOAD | DLCTL.NO_BEHAVIORS | DLCTL.NO_CLIENTPULL | DLCTL.SILENT | DLCTL.FORCEOFFLINE));
        }

        int IOleClientSite.SaveObject()
        {
            return 0;
        }

        /// <summary>
        /// Returns 0 with a null moniker.
        /// </summary>
        int IOleClientSite.GetMoniker(int dwAssign, int dwWhichMoniker, out Object moniker)
        {
            moniker = null;
            return 0;
        }

        int IOleClientSite.GetContainer(out IOleContainer container)
        {
            container = null;
            return 0;
        }

        int IOleClientSite.ShowObject()
        {
            return 0;
        }

        int IOleClientSite.OnShowWindow(int fShow)
        {
            return 0;
        }

        int IOleClientSite.RequestNewObjectLayout()
        {
            return 0;
        }

        #endregion

        private WebBrowser webBrowser;
        /// <summary>
        /// Ensures the client site is installed only once per controller, on the first navigation.
        /// </summary>
        private bool clientSiteSet;

        public WebBrowserController(WebBrowser webBrowser)
        {
            this.webBrowser = webBrowser;
            this.webBrowser.Navigating += webBrowser_Navigating;
        }

        private void webBrowser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            if (!clientSiteSet)
            {
                SetClientSite();
                clientSiteSet = true;
            }
        }

        /// <summary>
        /// The site is set before OnAmbientPropertyChange so that the control reads the flags from
        /// this object.
        /// </summary>
        public void SetClientSite()
        {
            // Imposta la clientsite
            ((IOleObject) webBrowser.ActiveXInstance).SetClientSite(this);
            ((IOleControl) webBrowser.ActiveXInstance).OnAmbientPropertyChange(DISPID_AMBIENT_DLCONTROL);
        }
    }
}
