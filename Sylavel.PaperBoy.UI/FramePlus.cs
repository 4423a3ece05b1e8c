/*
 * Frame that, when its content is a browser hosted through an HwndHost, reaches the underlying
 * browser by reflection and connects a WebBrowserEvent sink to its DWebBrowserEvents2 connection
 * point. The sink mirrors title, status text, byte counts, percent complete and periodic page
 * thumbnails into dependency properties the UI can bind to. For other Visual content the same
 * properties are filled at once with a live brush and 100 percent. OnContentChanged owns the
 * connection and disconnects the previous sink before attaching a new one. The class also
 * implements IOleClientSite, answering most calls with success.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Data;
using System.Windows;
using System.Windows.Threading;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Forms;
using Sylavel.PaperBoy.UI.Interop;
using mshtml;
using System.Reflection;

namespace Sylavel.PaperBoy.UI
{
    public class FramePlus : Frame, IOleClientSite
    {
        #region Costanti

        /// <summary>
        /// Utilizzato per l'interceptor
        /// </summary>
        private const int DISPID_AMBIENT_DLCONTROL = -5512;

        #endregion

        #region Reflection

        /// <summary>
        /// Both members are internal to the framework's browser host, System.Windows.Controls.WebBrowser,
        /// and its base ActiveXHost: not in the reference assemblies, reflection finds them at run time.
        /// </summary>
        private static readonly MethodInfo AxIWebBrowser2Property = typeof(System.Windows.Controls.WebBrowser).GetProperty("AxIWebBrowser2", BindingFlags.Instance | BindingFlags.NonPublic).GetGetMethod(true);
        /// <summary>
        /// Read with GetValue against the frame's Content, so it yields the browser object only
        /// when Content is that WebBrowser type.
        /// </summary>
        private static readonly PropertyInfo ActiveXInstanceProperty = typeof(System.Windows.Controls.WebBrowser).GetProperty("ActiveXInstance", BindingFlags.Instance | BindingFlags.NonPublic);

        #endregion

        #region Properties

        #region DocumentTitle

        /// <summary>
        /// Identifies the DocumentTitle dependency property.
        /// </summary>
        public static DependencyProperty DocumentTitleProperty = DependencyProperty.Register("DocumentTitle", typeof (string), typeof (FramePlus), new PropertyMetadata("(blank)", new PropertyChangedCallback(OnDocumentTitleChanged)));

        /// <summary>
        /// Runs on every change of DocumentTitle and raises the bubbling DocumentTitleChanged event
        /// from this frame. Changes come from TitleChange, from the Page binding, or from
        /// ClearValue restoring "(blank)".
        /// </summary>
        private static void OnDocumentTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((FramePlus) d).RaiseEvent(new RoutedEventArgs(DocumentTitleChangedEvent, d));
        }

        #endregion

        #region NavigationBytesRead

        /// <summary>
        /// Metadatas for NavigationBytesRead property
        /// </summary>
        internal static readonly DependencyPropertyKey NavigationBytesReadPropertyKey = DependencyProperty.RegisterReadOnly("NavigationBytesRead", typeof(long), typeof(FramePlus), new FrameworkPropertyMetadata(0L));
        
        /// <summary>
        /// Number of bytes transfered by the rendering engine for the current navigation
        /// </summary>
        public static DependencyProperty NavigationBytesReadProperty = NavigationBytesReadPropertyKey.DependencyProperty;

        #endregion

        #region NavigationMaxBytes

        /// <summary>
        /// Metadatas for NavigationMaxBytes property
        /// </summary>
        internal static readonly DependencyPropertyKey NavigationMaxBytesPropertyKey = DependencyProperty.RegisterReadOnly("NavigationMaxBytes", typeof(long), typeof(FramePlus), new PropertyMetadata(0L));
        
        /// <summary>
        /// Max number of bytes transfered by the rendering engine for the current navigation
        /// </summary>
        public static DependencyProperty NavigationMaxBytesProperty = NavigationMaxBytesPropertyKey.DependencyProperty;

        #endregion

        #region FrameScreenshot

        /// <summary>
        /// The keys stay internal so that WebBrowserEvent and OnContentChanged can write these
        /// values, while code outside the assembly can only read them.
        /// </summary>
        internal static readonly DependencyPropertyKey FrameScreenshotPropertyKey = DependencyProperty.RegisterReadOnly("FrameScreenshot", typeof(Brush), typeof(FramePlus), new PropertyMetadata(null));
        public static DependencyProperty FrameScreenshotProperty = FrameScreenshotPropertyKey.DependencyProperty;

        /// <summary>
        /// Holds an ImageBrush of the last browser thumbnail, a VisualBrush of non-browser content,
        /// or null after a navigation reset.
        /// </summary>
        public Brush FrameScreenshot
        {
            get { return (Brush) GetValue(FrameScreenshotProperty); }
        }

        #endregion

        #region PercentComplete

        internal static readonly DependencyPropertyKey PercentCompletePropertyKey = DependencyProperty.RegisterReadOnly("PercentComplete", typeof(int), typeof(FramePlus), new PropertyMetadata(0));
        public static DependencyProperty PercentCompleteProperty = PercentCompletePropertyKey.DependencyProperty;

        /// <summary>
        /// Ranges from 0 to 100: capped in ProgressChange, set to 100 at once for non-browser
        /// content, and put back to 0 by Reset.
        /// </summary>
        public int PercentComplete
        {
            get { return (int) GetValue(PercentCompleteProperty); }
        }

        #endregion

        #region NavigationBytesRead

        /// <summary>
        /// Raw progress counts reported by the browser, stored as long.
        /// </summary>
        public long NavigationBytesRead
        {
            get { return (long) GetValue(NavigationBytesReadProperty); }
        }

        #endregion

        #region NavigationMaxBytes

        public long NavigationMaxBytes
        {
            get { return (long) GetValue(NavigationMaxBytesProperty); }
        }

        #endregion

        #region StatusText

        /// <summary>
        /// Metadatas for StatusText property
        /// </summary>
        public static DependencyProperty StatusTextProperty = DependencyProperty.Register("StatusText", typeof(string), typeof(FramePlus), new PropertyMetadata(null));

        /// <summary>
        /// The setter is public, but while a browser is connected each StatusTextChange event
        /// overwrites the value.
        /// </summary>
        public string StatusText
        {
            get { return (string) GetValue(StatusTextProperty); }
            set { SetValue(StatusTextProperty, value); }
        }

        #endregion

        #region DocumentTitleChanged

        /// <summary>
        /// Identifies the DocumentTitleChanged event.
        /// </summary>
        public static RoutedEvent DocumentTitleChangedEvent = EventManager.RegisterRoutedEvent("DocumentTitleChanged", RoutingStrategy.Bubble, typeof (RoutedEventHandler), typeof (FramePlus));

        /// <summary>
        /// Adds or removes a handler for the DocumentTitleChanged event.
        /// </summary>
        public event RoutedEventHandler DocumentTitleChanged
        {
            add { AddHandler(DocumentTitleChangedEvent, value); }
            remove { RemoveHandler(DocumentTitleChangedEvent, value); }
        }

        /// <summary>
        /// Inner value
        /// </summary>
        public string DocumentTitle
        {
            get { return (string)this.GetValue(DocumentTitleProperty); }
            // The setter is internal: the value is written by TitleChange or bound to a Page's
            // Title in OnContentChanged.
            internal set { this.SetValue(DocumentTitleProperty, value); }
        }

        #endregion

        #region ActiveXInstance

        /// <summary>
        /// Restituisce il controllo ActiveX di AXWebBrowser del Frame corrente
        /// </summary>
        internal object ActiveXInstance
        {
            // Used by OnContentChanged only after it has checked that the new content is an
            // HwndHost. The object returned is the source the event connection is made against.
            get
            {
                // Se il valore non è impostato, accedo alla proprietà e lo faccio impostare
                IWebBrowser2 browser = this.WebBrowser;

                // Restituisco il risultato della proprietà ActiveX
                return ActiveXInstanceProperty.GetValue(this.Content, null);
            }
        }

        #endregion

        #region WebBrowser

        /// <summary>
        /// Restituisce l'oggetto controllo del WebBrowser
        /// </summary>
        internal IWebBrowser2 WebBrowser
        {
            // Returns null for empty or non-HwndHost content. Otherwise it invokes the framework's
            // internal getter on Content and keeps the result only if it implements IWebBrowser2.
            // BeforeNavigate2 compares event sources with this value, and GetBitmap reads the
            // document through it.
            get
            {
                if (this.Content == null || !(this.Content is HwndHost))
                    return null;
                return AxIWebBrowser2Property.Invoke(this.Content, null) as IWebBrowser2;
            }
        }

        #endregion
        
        #endregion

        #region Fields

        /// <summary>
        /// Sink for the currently connected browser. A new one, with fresh progress state, is
        /// created for each new browser content.
        /// </summary>
        private WebBrowserEvent webBrowserEvent;
        /// <summary>
        /// Non-null while a sink is connected. OnContentChanged disconnects and clears it before it
        /// handles the new content.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        
        #endregion

        #region Methods

        #region setFlags

        /// <summary>
        /// Restituisce le impostazioni di download richieste dal controllo ActiveX
        /// come "Proprietà ambiente".
        /// </summary>
        [DispId(DISPID_AMBIENT_DLCONTROL)]
        public int setFlags()
        {
            // The DispId attribute places this method under the ambient download-control dispatch
            // id, so a late-bound request for that ambient value returns these flags. The flags
            // turn off scripts, Java, ActiveX, frames, behaviors and client pull, and set silent
            // mode and forced offline. The unsigned flag set is reinterpreted as the signed int
            // such a call returns.
            return unchecked((int)(DLCTL.NO_SCRIPTS | DLCTL.NO_JAVA | DLCTL.NO_RUNACTIVEXCTLS | DLCTL.NO_DLACTIVEXCTLS | DLCTL.NO_FRAMEDOWNLOAD | DLCTL.NO_BEHAVIORS | DLCTL.NO_CLIENTPULL | DLCTL.SILENT | DLCTL.FORCEOFFLINE));
        }

        #endregion

        #region IOleClientSite Members

        /// <summary>
        /// Zero is S_OK, so each of these requests reports success without doing anything.
        /// </summary>
        int IOleClientSite.SaveObject()
        {
            return 0;
        }

        int IOleClientSite.GetMoniker(int dwAssign, int dwWhichMoniker, out object moniker)
        {
            moniker = null;
            return 0;
        }

        /// <summary>
        /// Reports that there is no container by returning E_NoInterface with a null out value.
        /// </summary>
        int IOleClientSite.GetContainer(out IOleContainer container)
        {
            container = null;
            return E_NoInterface;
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

        /// <summary>
        /// HRESULT that GetContainer returns. The unchecked cast lets the high-bit constant fit a
        /// signed int.
        /// </summary>
        public const int E_NoInterface = unchecked((int)0x80004002);

        #endregion

        #region WebBrowser events

        /// <summary>
        /// Calls base first, then tears down the old browser connection before looking at the new
        /// content. Clearing DocumentTitle returns it to "(blank)" and raises DocumentTitleChanged.
        /// </summary>
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            
            if (cookie != null)
            {
                cookie.Disconnect();
                cookie = null;
                this.ClearValue(DocumentTitleProperty);
            }
            // For browser content, a new sink is attached to the ActiveX object's
            // DWebBrowserEvents2 connection point. The cookie kept here is what the next content
            // change disconnects.
            if (newContent is HwndHost)
            {
                // Collego l'evento
                object instance = this.ActiveXInstance;
                webBrowserEvent = new WebBrowserEvent(this);
                cookie = new AxHost.ConnectionPointCookie(instance, webBrowserEvent, typeof(DWebBrowserEvents2));
            }
            else if (newContent != null)
            {
                // È una pagina, quindi non chiama gli eventi del webbrowser
                Visual val = (Visual)newContent;
                // Non-browser content must be a Visual, or the cast above throws. A Page also gets
                // its Title bound one way into DocumentTitle.
                if (val is Page)
                {
                    System.Windows.Data.Binding binding = new System.Windows.Data.Binding("Title");
                    binding.Source = newContent;
                    binding.Mode = BindingMode.OneWay;
                    BindingOperations.SetBinding(this, DocumentTitleProperty, binding);
                }
                // There is no download to track, so progress is complete at once. The thumbnail is
                // a live VisualBrush of the content, and the content is also added as a logical
                // child of the frame.
                this.SetValue(PercentCompletePropertyKey, 100);
                this.SetValue(FrameScreenshotPropertyKey, new VisualBrush(val));
                this.AddLogicalChild(val);
            }
        }


        #endregion
    }

    /// <summary>
    /// Event sink for one connected browser. It writes into the frame's dependency properties and
    /// keeps lastPercent and progressComplete across ProgressChange calls until Reset starts a new
    /// navigation.
    /// </summary>
    internal class WebBrowserEvent : DWebBrowserEvents2
    {
        FramePlus frame;
        int lastPercent;
        bool progressComplete;

        public WebBrowserEvent(FramePlus frame)
        {
            this.frame = frame;
        }

        #region StatusTextChange

        public void StatusTextChange(string text)
        {
            frame.SetValue(FramePlus.StatusTextProperty, text);
        }

        #endregion

        #region ProgressChange

        /// <summary>
        /// Example: progress 350 of 1000 gives 35 percent. With lastPercent at 20, 35 exceeds 30,
        /// so a thumbnail is taken and lastPercent becomes 35; a following 45 would not exceed 45
        /// and takes none. A progressMax of 0 or less updates only the byte counts. Once a call
        /// reaches 100, progressComplete stays set and later calls return at once until Reset.
        /// </summary>
        public void ProgressChange(int progress, int progressMax)
        {
            if (progressComplete)
                return;

            frame.SetValue(FramePlus.NavigationBytesReadPropertyKey, (long)progress);
            frame.SetValue(FramePlus.NavigationMaxBytesPropertyKey, (long)progressMax);

            if (progressMax > 0)
            {
                // Math.Min caps the percentage at 100 when the browser reports more bytes than its
                // maximum.
                int percent = Math.Min((progress * 100) / progressMax, 100);
                frame.SetValue(FramePlus.PercentCompletePropertyKey, percent);

                // Per ogni percentuale sopra il 10% considero uno screenshot
                if (percent > lastPercent + 10)
                {
                    this.TakeScreenshot();
                    lastPercent = percent;
                }

                progressComplete = percent == 100;
            }
        }
        #endregion

        #region TakeScreenshot

        /// <summary>
        /// When no bitmap can be made, the previous screenshot brush is kept.
        /// </summary>
        private void TakeScreenshot()
        {
            ImageSource thumb = GetBitmap();
            if (thumb != null)
                frame.SetValue(FramePlus.FrameScreenshotPropertyKey, new ImageBrush(thumb));
        }

        #endregion

        #region GetBitmap

        /// <summary>
        /// Renders the top-level document into an offscreen GDI bitmap the size of the host window
        /// and converts it to a BitmapSource. It gets the window DC, creates a compatible memory DC
        /// and bitmap, selects the bitmap and fills it white. It then lets the body element draw
        /// itself with DrawToDC and converts the result. Every early return of null still runs both
        /// finally blocks.
        /// </summary>
        private BitmapSource GetBitmap()
        {
            var hwndHost = this.frame.Content as HwndHost;
            if (hwndHost == null)
                return null;
            HandleRef hwnd = new HandleRef(hwndHost, hwndHost.Handle);
            if (hwnd.Handle != IntPtr.Zero && UnsafeNativeMethods.IsWindow(hwnd))
            {
                NativeMethods.RECT rect = new NativeMethods.RECT();
                // The size comes from the window's screen rectangle, so the thumbnail matches the
                // host's current pixel size.
                SafeNativeMethods.GetWindowRect(hwnd, out rect);

                int width = rect.right - rect.left;
                int height = rect.bottom - rect.top;
                
                var hdcWindow = new HandleRef(hwndHost, UnsafeNativeMethods.GetDC(hwnd));
                if (hdcWindow.Handle == IntPtr.Zero)
                    return null;

                var memoryDc = new HandleRef(hwndHost, IntPtr.Zero);
                var bmp = new HandleRef(hwndHost, IntPtr.Zero);

                try
                {
                    memoryDc = new HandleRef(hwndHost, UnsafeNativeMethods.CriticalCreateCompatibleDC(hdcWindow));
                    if (memoryDc.Handle == IntPtr.Zero)
                        return null;
                                     
                    bmp = new HandleRef(hwndHost, UnsafeNativeMethods.CriticalCreateCompatibleBitmap(hdcWindow, width, height));
                    if (bmp.Handle == IntPtr.Zero)                    
                        return null;

                    // The previous object is put back in the inner finally before the outer
                    // finally deletes the bitmap, because a GDI object still selected into a DC
                    // should not be deleted.
                    IntPtr orig = UnsafeNativeMethods.CriticalSelectObject(memoryDc, bmp.Handle);
                    try
                    {
                        //clear the background
                        var rectangle = new NativeMethods.RECT(0, 0, width, height);
                        IntPtr bkBrush = UnsafeNativeMethods.CriticalGetStockObject(NativeMethods.WHITE_BRUSH);
                        UnsafeNativeMethods.CriticalFillRect(memoryDc.Handle, ref rectangle, bkBrush); 

                        // Per disegnare la pagina corrente
                        IHTMLDocument2 document = (IHTMLDocument2) frame.WebBrowser.Document;
                        if (document == null)
                            return null;

                        // Drawing needs the body to support IHTMLElementRender; when the body is
                        // missing or does not support it, the method returns null.
                        var render = document.body as Interop.IHTMLElementRender;
                        if (render == null)
                            return null;

                        render.DrawToDC(memoryDc.Handle);

                        // Il metodo CriticalCreateBitmapSourceFromHBitmap è interno,
                        // quindi lo invoco tramite reflection.
                        MethodInfo method = Type.GetType("System.Windows.Interop.Imaging, PresentationCore, Version=3.0.0.0, Culture=neutral, PublicKeyToken=31bf3856ad364e35").GetMethod("CriticalCreateBitmapSourceFromHBitmap", BindingFlags.NonPublic | BindingFlags.Static);

                        // The conversion method is internal to PresentationCore, hence the
                        // reflection lookup just above. It runs while the bitmap is still selected
                        // and before the finally blocks free it.
                        return (BitmapSource)method.Invoke(null, new object[5] { bmp.Handle, IntPtr.Zero, Int32Rect.Empty, null, 2 });
                    }
                    finally
                    {
                        UnsafeNativeMethods.CriticalSelectObject(memoryDc, orig);
                    }
                }
                finally
                {
                    // Cleanup runs in reverse order of creation: the window DC is released first,
                    // then the bitmap and the memory DC are deleted only if they were created.
                    UnsafeNativeMethods.ReleaseDC(hwnd, hdcWindow);
                    hdcWindow = new HandleRef(null, IntPtr.Zero);

                    if (bmp.Handle != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.DeleteObject(bmp);
                        bmp = new HandleRef(hwndHost, IntPtr.Zero);
                    }

                    if (memoryDc.Handle != IntPtr.Zero)
                    {
                        UnsafeNativeMethods.CriticalDeleteDC(memoryDc);
                        memoryDc = new HandleRef(hwndHost, IntPtr.Zero);
                    }
                }
            }
            return null;
        }

        #endregion

        #region CommandStateChange

        /// <summary>
        /// Events with empty handlers are ignored. The methods exist because the sink implements
        /// the whole DWebBrowserEvents2 interface.
        /// </summary>
        public void CommandStateChange(long command, bool enable)
        {
        }

        #endregion

        #region DownloadBegin

        public void DownloadBegin()
        {
        }

        #endregion

        #region DownloadComplete

        public void DownloadComplete()
        {
        }

        #endregion

        #region TitleChange

        /// <summary>
        /// Setting DocumentTitle triggers OnDocumentTitleChanged, which raises
        /// DocumentTitleChanged.
        /// </summary>
        public void TitleChange(string text)
        {
            frame.SetValue(FramePlus.DocumentTitleProperty, text);
        }

        #endregion

        #region PropertyChange

        public void PropertyChange(string szProperty)
        {
        }

        #endregion

        #region BeforeNavigate2

        /// <summary>
        /// These events also fire for subframes. Only a navigation whose source is the frame's own
        /// top-level browser resets progress and the screenshot.
        /// </summary>
        public void BeforeNavigate2(object pDisp, ref object URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel)
        {
            if (((IWebBrowser2) pDisp) == frame.WebBrowser)
                Reset();
        }

        /// <summary>
        /// Clears the progress state and properties before a new page loads. The byte counts are
        /// set with 0L because the properties are typed long, and an int value would be rejected.
        /// </summary>
        internal void Reset()
        {
            lastPercent = 0;
            progressComplete = false;

            frame.SetValue(FramePlus.FrameScreenshotPropertyKey, null);
            frame.SetValue(FramePlus.PercentCompletePropertyKey, 0);
            frame.SetValue(FramePlus.NavigationBytesReadPropertyKey, 0L);
            frame.SetValue(FramePlus.NavigationMaxBytesPropertyKey, 0L);
        }

        #endregion

        #region NewWindow2

        public void NewWindow2(ref object pDisp, ref bool cancel)
        {
            
        }

        #endregion

        #region NavigateComplete2

        /// <summary>
        /// A thumbnail is also taken here and in DocumentComplete, apart from the 10-percent steps.
        /// Neither handler checks pDisp, so subframe events take one as well.
        /// </summary>
        public void NavigateComplete2(object pDisp, ref object URL)
        {
            this.TakeScreenshot();
        }

        #endregion

        #region DocumentComplete

        public void DocumentComplete(object pDisp, ref object URL)
        {
            this.TakeScreenshot();
        }

        #endregion

        #region OnQuit

        public void OnQuit()
        {
        }

        #endregion

        #region OnVisible

        public void OnVisible(bool visible)
        {
        }

        #endregion

        #region OnToolBar

        public void OnToolBar(bool toolBar)
        {
        }

        #endregion

        #region OnMenuBar

        public void OnMenuBar(bool menuBar)
        {
        }

        #endregion

        #region OnStatusBar

        public void OnStatusBar(bool statusBar)
        {
        }

        #endregion

        #region OnFullScreen

        public void OnFullScreen(bool fullScreen)
        {
        }

        #endregion

        #region OnTheaterMode

        public void OnTheaterMode(bool theaterMode)
        {
        }

        #endregion

        #region WindowSetResizable

        public void WindowSetResizable(bool resizable)
        {
        }

        #endregion

        #region WindowSetLeft

        public void WindowSetLeft(int left)
        {
        }

        #endregion

        #region WindowSetTop

        public void WindowSetTop(int top)
        {
        }

        #endregion

        #region WindowSetWidth

        public void WindowSetWidth(int width)
        {
        }

        #endregion

        #region WindowSetHeight

        public void WindowSetHeight(int height)
        {
        }

        #endregion

        #region WindowClosing

        public void WindowClosing(bool isChildWindow, ref bool cancel)
        {
        }

        #endregion

        #region ClientToHostWindow

        public void ClientToHostWindow(ref long cx, ref long cy)
        {
        }

        #endregion

        #region SetSecureLockIcon

        public void SetSecureLockIcon(int secureLockIcon)
        {
        }

        #endregion

        #region FileDownload

        public void FileDownload(ref bool cancel)
        {
        }

        #endregion

        #region NavigateError

        /// <summary>
        /// Cancelling stops the browser from showing its own error page for any failed navigation.
        /// </summary>
        public void NavigateError(object pDisp, ref object URL, ref object frame, ref object statusCode, ref bool cancel)
        {
            cancel = true;
        }

        #endregion

        #region PrintTemplateInstantiation

        public void PrintTemplateInstantiation(object pDisp)
        {
        }

        #endregion

        #region PrintTemplateTeardown

        public void PrintTemplateTeardown(object pDisp)
        {
        }

        #endregion

        #region UpdatePageStatus

        public void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone)
        {
        }

        #endregion

        #region PrivacyImpactedStateChange

        public void PrivacyImpactedStateChange(bool bImpacted)
        {
        }

        #endregion
    }
}
