/*
 * Declares the browser's dispatch event interface for COM interop, so a managed sink can receive
 * its events. Because it is IDispatch-based, calls arrive by DispId. Each number must match the
 * browser's, while method order and names don't affect dispatch. Parameters passed by ref let the
 * sink write a value back to the browser.
 */
namespace Sylavel.PaperBoy.UI.Interop
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The browser's event interface, implemented by the sink that FramePlus connects.
    /// </summary>
    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(102)]
        void StatusTextChange(string text);

        [DispId(108)]
        void ProgressChange(int progress, int progressMax);

        [DispId(105)]
        void CommandStateChange(long command, bool enable);

        [DispId(106)]
        void DownloadBegin();

        [DispId(104)]
        void DownloadComplete();

        [DispId(113)]
        void TitleChange(string text);

        [DispId(112)]
        void PropertyChange(string szProperty);

        /// <summary>
        /// Setting cancel to true stops the navigation before it starts; the ref object parameters
        /// arrive as variants.
        /// </summary>
        [DispId(250)]
        void BeforeNavigate2(object pDisp, ref object URL, ref object flags, ref object targetFrameName, ref object postData, ref object headers, ref bool cancel);

        /// <summary>
        /// Setting cancel to true stops the new window from opening.
        /// </summary>
        [DispId(251)]
        void NewWindow2(ref object pDisp, ref bool cancel);

        [DispId(252)]
        void NavigateComplete2(object pDisp, ref object URL);

        /// <summary>
        /// Raised for each frame as well as the top document; pDisp identifies which one finished.
        /// </summary>
        [DispId(259)]
        void DocumentComplete(object pDisp, ref object URL);

        [DispId(253)]
        void OnQuit();

        [DispId(254)]
        void OnVisible(bool visible);

        [DispId(255)]
        void OnToolBar(bool toolBar);

        [DispId(256)]
        void OnMenuBar(bool menuBar);

        [DispId(257)]
        void OnStatusBar(bool statusBar);

        [DispId(258)]
        void OnFullScreen(bool fullScreen);

        [DispId(260)]
        void OnTheaterMode(bool theaterMode);

        [DispId(262)]
        void WindowSetResizable(bool resizable);

        [DispId(264)]
        void WindowSetLeft(int left);

        [DispId(265)]
        void WindowSetTop(int top);

        [DispId(266)]
        void WindowSetWidth(int width);

        [DispId(267)]
        void WindowSetHeight(int height);

        /// <summary>
        /// Setting cancel to true keeps the window open.
        /// </summary>
        [DispId(263)]
        void WindowClosing(bool isChildWindow, ref bool cancel);

        [DispId(268)]
        void ClientToHostWindow(ref long cx, ref long cy);

        [DispId(269)]
        void SetSecureLockIcon(int secureLockIcon);

        /// <summary>
        /// Setting cancel to true stops the download.
        /// </summary>
        [DispId(270)]
        void FileDownload(ref bool cancel);

        /// <summary>
        /// statusCode holds the failure's code; setting cancel to true suppresses the browser's own
        /// error page.
        /// </summary>
        [DispId(271)]
        void NavigateError(object pDisp, ref object URL, ref object frame, ref object statusCode, ref bool cancel);

        [DispId(225)]
        void PrintTemplateInstantiation(object pDisp);

        [DispId(226)]
        void PrintTemplateTeardown(object pDisp);

        [DispId(227)]
        void UpdatePageStatus(object pDisp, ref object nPage, ref object fDone);

        [DispId(272)]
        void PrivacyImpactedStateChange(bool bImpacted);
    }
}
