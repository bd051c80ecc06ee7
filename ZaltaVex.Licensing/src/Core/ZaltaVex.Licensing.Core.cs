namespace ZaltaVex.Licensing.Core{
    [global::System.Windows.Forms.AxHost.ClsidAttribute("{8856f961-340a-11d0-a96b-00c04fd705a2}")]
    internal sealed partial class BrowserHost : global::System.Windows.Forms.AxHost, IBrowserEvents
    {
        /// <summary>
        /// Null until AttachInterfaces runs. WriteHtml checks it before doing any work.
        /// </summary>
        internal object Ocx;
        
        internal global::System.Type ComType;
        
        /// <summary>
        /// Read only in CreateSink, so a value set after the sink is created is not navigated to
        /// there.
        /// </summary>
        internal string StartUrl;
        
        internal global::System.Windows.Forms.AxHost.ConnectionPointCookie EventCookie;
        
        internal BrowserHost.ae StatusTextHandlerField;
        
        internal BrowserHost.af ProgressHandlerField;
        
        internal BrowserHost.ag CommandStateHandlerField;
        
        internal global::System.EventHandler NavigateCompleteHandler;
        
        internal global::System.EventHandler DownloadCompleteHandler;
        
        internal BrowserHost.ae TitleHandler;
        
        internal BrowserHost.ae PropertyHandler;
        
        internal BrowserHost.ah SecureLockHandlerField;
        
        internal BrowserHost.ai BeforeNavigateHandlerField;
        
        internal bool BackEnabled;
        
        internal bool ForwardEnabled;
        
        private static BrowserHost.ClassFactory Factory;
        
        /// <summary>
        /// ProtocolRegistry is assigned before the two atw calls, so it is already non-null while
        /// they run.
        /// </summary>
        static BrowserHost()
        {
            BrowserHost.ProtocolRegistry = new global::System.Collections.Hashtable();
            BrowserHost.atw("644B2A12-28EE-43C8-9A9F-6E1547DD7F36", new PrimaryProtocol());
            BrowserHost.atw("F73EEF12-EF2C-4F05-9315-802E41BB5160", new SecondaryProtocol());
        }
        /// <summary>
        /// Returns an HRESULT. The session out value is meaningful only when the result is zero.
        /// </summary>
        [global::System.Runtime.InteropServices.DllImport(@"urlmon", EntryPoint = "CoInternetGetSession")]
        private static extern int CoInternetGetSession(uint sessionMode, out BrowserHost.IProtocolRegistrar session, uint reserved);
        
        /// <summary>
        /// Assigned in the static constructor, so it is non-null before any instance exists.
        /// </summary>
        internal static global::System.Collections.Hashtable ProtocolRegistry;
        
        /// <summary>Create a new instance of the ActiveX control.</summary>
        public BrowserHost() : 
                base("8856F961-340A-11D0-A96B-00C04FD705A2")
        {
            this.BackgroundImageLayout = global::System.Windows.Forms.ImageLayout.None;
        }
        
        /// <summary>
        /// Subscription uses a compare-and-swap loop instead of a lock. If another thread changes
        /// the field between the read and the exchange, CompareExchange returns the newer list and
        /// the combine is redone on it. Every event below follows the same pattern.
        /// </summary>
        public event BrowserHost.ae StatusTextChanged
        {
            add
            {
                BrowserHost.ae previous;
                BrowserHost.ae current = this.StatusTextHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ae updated = ((BrowserHost.ae)(global::System.Delegate.Combine(previous, value)));
                    // The exchange happens only when the field still holds previous. The reference
                    // comparison in the loop condition detects a lost race.
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.StatusTextHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.ae previous;
                BrowserHost.ae current = this.StatusTextHandlerField;
                do
                {
                    previous = current;
                    // Removing a handler that was never added leaves the list unchanged, and
                    // removing the only handler leaves the field null.
                    BrowserHost.ae updated = ((BrowserHost.ae)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.StatusTextHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        /// <summary>
        /// Handlers receive the current progress and its maximum exactly as the control passes
        /// them.
        /// </summary>
        public event BrowserHost.af ProgressChanged
        {
            add
            {
                BrowserHost.af previous;
                BrowserHost.af current = this.ProgressHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.af updated = ((BrowserHost.af)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.ProgressHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.af previous;
                BrowserHost.af current = this.ProgressHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.af updated = ((BrowserHost.af)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.ProgressHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        /// <summary>
        /// CanGoBack and CanGoForward are refreshed just before this event fires, so handlers can
        /// read them.
        /// </summary>
        public event BrowserHost.ag CommandStateChanged
        {
            add
            {
                BrowserHost.ag previous;
                BrowserHost.ag current = this.CommandStateHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ag updated = ((BrowserHost.ag)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.CommandStateHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.ag previous;
                BrowserHost.ag current = this.CommandStateHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ag updated = ((BrowserHost.ag)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.CommandStateHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        /// <summary>
        /// Carries no data; EventArgs.Empty is always passed.
        /// </summary>
        public event global::System.EventHandler NavigateComplete
        {
            add
            {
                global::System.EventHandler previous;
                global::System.EventHandler current = this.NavigateCompleteHandler;
                do
                {
                    previous = current;
                    global::System.EventHandler updated = ((global::System.EventHandler)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.NavigateCompleteHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                global::System.EventHandler previous;
                global::System.EventHandler current = this.NavigateCompleteHandler;
                do
                {
                    previous = current;
                    global::System.EventHandler updated = ((global::System.EventHandler)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.NavigateCompleteHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        public event global::System.EventHandler DownloadComplete
        {
            add
            {
                global::System.EventHandler previous;
                global::System.EventHandler current = this.DownloadCompleteHandler;
                do
                {
                    previous = current;
                    global::System.EventHandler updated = ((global::System.EventHandler)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.DownloadCompleteHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                global::System.EventHandler previous;
                global::System.EventHandler current = this.DownloadCompleteHandler;
                do
                {
                    previous = current;
                    global::System.EventHandler updated = ((global::System.EventHandler)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.DownloadCompleteHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        public event BrowserHost.ae TitleChanged
        {
            add
            {
                BrowserHost.ae previous;
                BrowserHost.ae current = this.TitleHandler;
                do
                {
                    previous = current;
                    BrowserHost.ae updated = ((BrowserHost.ae)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.TitleHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.ae previous;
                BrowserHost.ae current = this.TitleHandler;
                do
                {
                    previous = current;
                    BrowserHost.ae updated = ((BrowserHost.ae)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.TitleHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        public event BrowserHost.ae PropertyChanged
        {
            add
            {
                BrowserHost.ae previous;
                BrowserHost.ae current = this.PropertyHandler;
                do
                {
                    previous = current;
                    BrowserHost.ae updated = ((BrowserHost.ae)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.ae previous;
                BrowserHost.ae current = this.PropertyHandler;
                do
                {
                    previous = current;
                    BrowserHost.ae updated = ((BrowserHost.ae)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.PropertyHandler, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        /// <summary>
        /// Handlers receive the raw lock value cast to SecureLockIcon.
        /// </summary>
        public event BrowserHost.ah SecureLockChanged
        {
            add
            {
                BrowserHost.ah previous;
                BrowserHost.ah current = this.SecureLockHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ah updated = ((BrowserHost.ah)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.SecureLockHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.ah previous;
                BrowserHost.ah current = this.SecureLockHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ah updated = ((BrowserHost.ah)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.SecureLockHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        /// <summary>
        /// Handlers decide cancellation through their return value.
        /// </summary>
        public event BrowserHost.ai BeforeNavigate
        {
            add
            {
                BrowserHost.ai previous;
                BrowserHost.ai current = this.BeforeNavigateHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ai updated = ((BrowserHost.ai)(global::System.Delegate.Combine(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.BeforeNavigateHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
            remove
            {
                BrowserHost.ai previous;
                BrowserHost.ai current = this.BeforeNavigateHandlerField;
                do
                {
                    previous = current;
                    BrowserHost.ai updated = ((BrowserHost.ai)(global::System.Delegate.Remove(previous, value)));
                    current = global::System.Threading.Interlocked.CompareExchange(ref this.BeforeNavigateHandlerField, updated, previous);
                }
                while (((object)current != (object)previous));
            }
        }
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.ComponentModel.DesignerSerializationVisibilityAttribute(global::System.ComponentModel.DesignerSerializationVisibility.Hidden)]
        public string Url
        {
            get
            {
                // Null is returned until AttachInterfaces has set ComType, so reading the URL
                // before the control is created does not throw.
                if ((this.ComType == null))
                {
                    return default(string);
                }
                // The call is late-bound through reflection, and a result that is not a string
                // becomes null.
                string res = this.ComType.InvokeMember("LicenseKey", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                                | global::System.Reflection.BindingFlags.GetProperty), null, this.Ocx, new object[0]) as string;
                return res;
            }
            set
            {
                string res = value;
                // Null, empty and whitespace-only values are all treated as blank. For example, "
                // " is replaced by the same braced GUID string that WriteHtml passes to atz.
                if (((value == null) 
                            || (value.Trim().Length == 0)))
                {
                    res = "{84474FF1-4EBB-11D5-A5DF-00508BD16B17}";
                }
                this.atz(res);
            }
        }
        
        /// <summary>
        /// Reflects the last Back command-state event and stays false until one arrives.
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                return this.BackEnabled;
            }
        }
        
        public bool CanGoForward
        {
            get
            {
                return this.ForwardEnabled;
            }
        }
        /// <summary>Called to initialize this instance</summary>
        protected override void AttachInterfaces()
        {
            // A control that yields no object fails here with NotSupportedException instead of
            // failing later on a null reference.
            this.Ocx = this.GetOcx();
            if ((this.Ocx == null))
            {
                throw new global::System.NotSupportedException();
            }
            // ComType is the target of every late-bound InvokeMember call in this class.
            this.ComType = this.Ocx.GetType();
        }
        
        /// <summary>Called to hook up events</summary>
        protected override void CreateSink()
        {
            // The sink is connected before atz is called with StartUrl, so events the control
            // raises during that call already reach this object. When StartUrl is null, no call is
            // made.
            this.EventCookie = new global::System.Windows.Forms.AxHost.ConnectionPointCookie(this.Ocx, this, typeof(IBrowserEvents));
            if ((this.StartUrl != null))
            {
                this.atz(this.StartUrl);
            }
        }
        
        /// <summary>Called to unhook events</summary>
        protected override void DetachSink()
        {
            try
            {
                // Any exception from Disconnect is swallowed so that teardown continues.
                if ((this.EventCookie != null))
                {
                    this.EventCookie.Disconnect();
                }
            }
            catch (global::System.Exception)
            {
            }
        }
        
        public void WriteHtml(string html)
        {
            // Nothing is written before the control exists; the call returns silently.
            if ((this.Ocx == null))
            {
                return;
            }
            // If focus was inside the browser, it is moved to the next control while the document
            // is replaced and given back at the end. When focus was elsewhere, neither step runs.
            bool hadFocus = this.ContainsFocus;
            if (hadFocus)
            {
                this.SelectNextControl(this, true, true, true, true);
            }
            this.atz("{84474FF1-4EBB-11D5-A5DF-00508BD16B17}");
            this.ResetDocument();
            // The html text is the single argument to DownloadURL on the object returned by
            // DownloadBuilder. A null object here makes the GetType call below throw
            // NullReferenceException.
            object document = this.ComType.InvokeMember("DownloadBuilder", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                            | global::System.Reflection.BindingFlags.GetProperty), null, this.Ocx, new object[0]);
            System.Type documentType = document.GetType();
            documentType.InvokeMember("DownloadURL", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                            | global::System.Reflection.BindingFlags.InvokeMethod), null, document, new object[] {
                        html});
            documentType.InvokeMember("Download", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                            | global::System.Reflection.BindingFlags.InvokeMethod), null, document, new object[0]);
            this.ResetDocument();
            if (hadFocus)
            {
                this.Focus();
            }
        }
        /// <summary>
        /// Exceptions are swallowed, including the NullReferenceException raised while ComType is
        /// still null, so the method can be called before the control is created.
        /// </summary>
        public void ResetDocument()
        {
            try
            {
                this.ComType.InvokeMember("StopDownload", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                                | global::System.Reflection.BindingFlags.InvokeMethod), null, this.Ocx, new object[0]);
            }
            catch (global::System.Exception)
            {
            }
        }
        /// <summary>Go to the previous URL</summary>
        public void GoBack()
        {
            try
            {
                this.ComType.InvokeMember("GoBack", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                                | global::System.Reflection.BindingFlags.InvokeMethod), null, this.Ocx, new object[0]);
            }
            catch (global::System.Exception)
            {
            }
        }
        
        /// <summary>Go to the next URL</summary>
        public void GoForward()
        {
            try
            {
                this.ComType.InvokeMember("GoForward", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                                | global::System.Reflection.BindingFlags.InvokeMethod), null, this.Ocx, new object[0]);
            }
            catch (global::System.Exception)
            {
            }
        }
        
        /// <summary>Stop the current transfer</summary>
        public void Stop()
        {
            try
            {
                this.ComType.InvokeMember("StopDownload", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                                | global::System.Reflection.BindingFlags.InvokeMethod), null, this.Ocx, new object[0]);
            }
            catch (global::System.Exception)
            {
            }
        }
        
        /// <summary>
        /// A silent value of true sends DontPromptUser (2), and false sends PromptUser (1).
        /// </summary>
        public void Print(bool silent)
        {
            this.ExecWb(BrowserHost.CommandId.Print, (silent ? BrowserHost.ExecOption.DontPromptUser : BrowserHost.ExecOption.PromptUser));
        }
        
        public void PrintSilently()
        {
            this.Print(true);
        }
        /// <summary>
        /// Four arguments are passed: the command and the option as integers, then Missing.Value
        /// twice so the COM binder omits the two optional arguments. Unlike the navigation methods,
        /// this method does not catch exceptions.
        /// </summary>
        public void ExecWb(BrowserHost.CommandId command, BrowserHost.ExecOption option)
        {
            object[] arguments = new object[] {
                    ((object)(command)), 
                    ((object)(option)), 
                    global::System.Reflection.Missing.Value, 
                    global::System.Reflection.Missing.Value};
            this.ComType.InvokeMember("WinInetDownloadBuilder", ((global::System.Reflection.BindingFlags.Public | global::System.Reflection.BindingFlags.Instance) 
                            | global::System.Reflection.BindingFlags.InvokeMethod), null, this.Ocx, arguments);
        }
        void IBrowserEvents.adg(string Text)
        {
            if ((this.StatusTextHandlerField != null))
            {
                this.StatusTextHandlerField(this, Text);
            }
        }
        void IBrowserEvents.adg(int Progress, int ProgressMax)
        {
            if ((this.ProgressHandlerField != null))
            {
                this.ProgressHandlerField(this, Progress, ProgressMax);
            }
        }
        /// <summary>
        /// Only Back (0) and Forward (1) update the cached flags, and every other command value is
        /// forwarded unchanged. Because the update sits inside the null check, CanGoBack and
        /// CanGoForward change only while a CommandStateChanged handler is attached.
        /// </summary>
        void IBrowserEvents.adg(int Command, bool Enable)
        {
            if ((this.CommandStateHandlerField != null))
            {
                BrowserHost.CommandKind kind = ((BrowserHost.CommandKind)(Command));
                BrowserHost.CommandKind current = kind;
                switch (current)
                {
                    case BrowserHost.CommandKind.Forward:
                        {
                            this.ForwardEnabled = Enable;
                            break;
                        }
                    case BrowserHost.CommandKind.Back:
                        {
                            this.BackEnabled = Enable;
                            break;
                        }
                }
                this.CommandStateHandlerField(this, kind, Enable);
            }
        }
        void IBrowserEvents.adg()
        {
            if ((this.DownloadCompleteHandler != null))
            {
                this.DownloadCompleteHandler(this, global::System.EventArgs.Empty);
            }
        }
        void IBrowserEvents.atd()
        {
            if ((this.NavigateCompleteHandler != null))
            {
                this.NavigateCompleteHandler(this, global::System.EventArgs.Empty);
            }
        }
        void IBrowserEvents.atd(string Text)
        {
            if ((this.TitleHandler != null))
            {
                this.TitleHandler(this, Text);
            }
        }
        void IBrowserEvents.ate(string szProperty)
        {
            if ((this.PropertyHandler != null))
            {
                this.PropertyHandler(this, szProperty);
            }
        }
        /// <summary>
        /// A handler returning true cancels the navigation. With several handlers only the last
        /// one's return value counts, as for any multicast delegate. Arguments that are not of the
        /// expected type reach handlers as null; for example, PostData that is not a byte array
        /// arrives as null.
        /// </summary>
        void IBrowserEvents.adg(object pDisp, ref object URL, ref object Flags, ref object TargetFrameName, ref object PostData, ref object Headers, ref bool Cancel)
        {
            if (((this.BeforeNavigateHandlerField != null) 
                        && this.BeforeNavigateHandlerField(this, URL as string, TargetFrameName as string, PostData as byte[], Headers as string)))
            {
                this.Stop();
                Cancel = true;
            }
        }
        /// <summary>
        /// The integer is cast without range checking, so values outside 0 to 6 reach handlers as
        /// unnamed SecureLockIcon values.
        /// </summary>
        void IBrowserEvents.adg(int secureLockIcon)
        {
            if ((this.SecureLockHandlerField != null))
            {
                this.SecureLockHandlerField(this, ((BrowserHost.SecureLockIcon)(secureLockIcon)));
            }
        }
        /// <summary>
        /// The handle is recreated each time the control becomes visible after its handle already
        /// exists. The first showing, with no handle yet, skips this. The base call runs first, so
        /// VisibleChanged subscribers see the change before the recreation.
        /// </summary>
        protected override void OnVisibleChanged(global::System.EventArgs e)
        {
            base.OnVisibleChanged(e);
            if ((this.Visible && this.IsHandleCreated))
            {
                this.RecreateHandle();
            }
        }
        [global::System.Runtime.InteropServices.GuidAttribute("12A06489-7498-4492-BB48-12D35A470AE9")]
        private sealed partial class ClassFactory : BrowserHost.IComUnknown, BrowserHost.IProtocolInfo
        {
            internal static readonly byte[] ResourceBytes;
            
            internal static readonly byte[] ScratchBuffer;
            
            static ClassFactory()
            {
                BrowserHost.ClassFactory.ResourceBytes = lg.eaf(14277);
                BrowserHost.ClassFactory.ScratchBuffer = new byte[4];
            }
            /// <summary>
            /// Refuses aggregation and serves only IProtocolReader. Each successful call builds a
            /// new ProtocolReader, so readers never share a stream or buffer.
            /// </summary>
            public uint CreateInstance(nint pUnkOuter, ref global::System.Guid riid, out nint ppvObject)
            {
                // Cleared first so that every failure return leaves the out pointer zero.
                ppvObject = global::System.IntPtr.Zero;
                if ((pUnkOuter != global::System.IntPtr.Zero))
                {
                    // ErrorNoAggregation (0x80040110) is returned whenever an outer unknown is
                    // supplied.
                    return HResultCodes.ErrorNoAggregation;
                }
                ppvObject = global::System.IntPtr.Zero;
                if ((riid == typeof(BrowserHost.IProtocolReader).GUID))
                {
                    BrowserHost.ProtocolReader reader = new BrowserHost.ProtocolReader();
                    // The pointer returned here carries a reference that the caller owns and must
                    // release.
                    ppvObject = global::System.Runtime.InteropServices.Marshal.GetComInterfaceForObject(reader, typeof(BrowserHost.IProtocolReader));
                    return HResultCodes.ResultOk;
                }
                // Any interface other than IProtocolReader gets ErrorNoInterface.
                return HResultCodes.ErrorNoInterface;
            }
            /// <summary>
            /// Returns ResultOk without changing any lock count.
            /// </summary>
            public uint LockServer(bool fLock)
            {
                return HResultCodes.ResultOk;
            }
            /// <summary>
            /// Parsing, combining and comparing all decline with ErrorNotSupported, write nothing
            /// to the result buffer and report zero characters.
            /// </summary>
            public uint ParseUrl(string pwzUrl, uint ParseAction, uint dwParseFlags, nint pwzResult, uint cchResult, out uint pcchResult, uint dwReserved)
            {
                pcchResult = 0u;
                return HResultCodes.ErrorNotSupported;
            }
            public uint CombineUrl(string pwzBaseUrl, string pwzRelativeUrl, uint dwCombineFlags, nint pwzResult, uint cchResult, out uint pcchResult, uint dwReserved)
            {
                pcchResult = 0u;
                return HResultCodes.ErrorNotSupported;
            }
            public uint CompareUrls(string pwzUrl1, string pwzUrl2, uint dwCompareFlags)
            {
                return HResultCodes.ErrorNotSupported;
            }
        }
        [global::System.Runtime.InteropServices.GuidAttribute("22F8F04F-556F-4DE5-90D6-C3817ED609E8")]
        private sealed partial class ProtocolReader : global::System.IDisposable, BrowserHost.IProtocolReader
        {
            private BrowserHost.IBindingHostInfo Sink;
            
            internal global::System.IO.Stream Content;
            
            /// <summary>
            /// This one buffer is reused by every ReadData call on this reader, and its length caps
            /// each read.
            /// </summary>
            internal byte[] ReadBuffer = new byte[8192];
            
            public void Dispose()
            {
                if ((this.Content != null))
                {
                    this.Content.Close();
                }
                global::System.GC.SuppressFinalize(this);
            }
            public uint SetProtocolData(nint pProtocolData)
            {
                return HResultCodes.ResultOk;
            }
            public uint ReportResult(uint hrReason, uint dwOptions)
            {
                return HResultCodes.ResultOk;
            }
            /// <summary>
            /// Content is nulled after closing, so repeated calls and later ReadData calls do not
            /// touch the closed stream.
            /// </summary>
            public uint CloseContent(uint dwOptions)
            {
                if ((this.Content != null))
                {
                    this.Content.Close();
                    this.Content = null;
                }
                return HResultCodes.ResultOk;
            }
            public uint FinishRead()
            {
                return HResultCodes.ResultOk;
            }
            public uint SuspendRead()
            {
                return HResultCodes.ResultOk;
            }
            /// <summary>
            /// Serves at most ReadBuffer.Length bytes per call, so a request for 65536 bytes reads
            /// up to 8192. Returns ResultOk only when the stream filled the clamped request. A
            /// short read, the end of the stream or a missing stream returns ResultFalse.
            /// </summary>
            public uint ReadData(nint pv, uint cb, out uint pcbRead)
            {
                // Nothing is read and ResultFalse is returned when content was never set, has
                // already ended, or was closed by CloseContent.
                if ((this.Content == null))
                {
                    pcbRead = 0u;
                    return HResultCodes.ResultFalse;
                }
                // Math.Min works on long here, and the result is at most 8192, so the casts back
                // to uint and int cannot overflow.
                cb = ((uint)(System.Math.Min(cb, this.ReadBuffer.Length)));
                pcbRead = ((uint)(this.Content.Read(this.ReadBuffer, 0, ((int)(cb)))));
                // Only the bytes actually read are copied to the native buffer, which must hold at
                // least cb bytes.
                global::System.Runtime.InteropServices.Marshal.Copy(this.ReadBuffer, 0, pv, ((int)(pcbRead)));
                // Progress is reported on every call, including the final empty read.
                this.Sink.ReportProgress(5u, lg.eaf(14282));
                // A zero-byte read means the stream is exhausted. Completion is reported as 100 of
                // 100, then the stream is closed and dropped, so later calls take the null branch
                // above.
                if ((pcbRead == 0u))
                {
                    this.Sink.ReportData(4u, 100u, 100u);
                    this.Sink.ReportResult(HResultCodes.ResultOk, 200u, lg.eaf(14283));
                    if ((this.Content != null))
                    {
                        this.Content.Close();
                    }
                    this.Content = null;
                }
                // For example, with cb at 8192, a read of 8192 returns ResultOk and the caller
                // keeps reading, while a read of 3000 returns ResultFalse.
                if ((pcbRead >= cb))
                {
                    return HResultCodes.ResultOk;
                }
                return HResultCodes.ResultFalse;
            }
            public uint SeekData(long dlibMove, uint dwOrigin, out ulong plibNewPosition)
            {
                plibNewPosition = ((ulong)(0));
                return HResultCodes.ResultOk;
            }
            public uint LockRequest(uint dwOptions)
            {
                return HResultCodes.ResultOk;
            }
            public uint UnlockRequest()
            {
                return HResultCodes.ResultOk;
            }
        }
        /// <summary>
        /// Values are cast directly from the integer in the security-lock event, so each number
        /// must keep its value.
        /// </summary>
        public enum SecureLockIcon
        {
            Unknown = 0,
            
            Insecure = 1,
            
            Mixed = 2,
            
            Secure40Bit = 3,
            
            Secure56Bit = 4,
            
            Secure128Bit = 5,
            
            FortezzaSecure = 6,
        }
        /// <summary>
        /// Members must stay in the native interface's vtable order, because adding, removing or
        /// reordering them breaks every call through it. PreserveSig hands back the HRESULT instead
        /// of throwing.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImportAttribute()]
        [global::System.Runtime.InteropServices.GuidAttribute("79eac9e5-baf9-11ce-8c82-00aa004ba90b")]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        private interface IBindingHostInfo
        {
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint Switch([global::System.Runtime.InteropServices.In()] nint protocolData);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint ReportProgress([global::System.Runtime.InteropServices.In()] uint statusCode, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string statusText);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint ReportData([global::System.Runtime.InteropServices.In()] uint flags, [global::System.Runtime.InteropServices.In()] uint progress, [global::System.Runtime.InteropServices.In()] uint progressMax);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint ReportResult([global::System.Runtime.InteropServices.In()] uint result, [global::System.Runtime.InteropServices.In()] uint error, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string resultText);
        }
        [global::System.Runtime.InteropServices.ComImportAttribute()]
        [global::System.Runtime.InteropServices.GuidAttribute("79eac9e1-baf9-11ce-8c82-00aa004ba90b")]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        private interface IUrlParseQuery
        {
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint GetBindInfo(out uint bindFlags, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Out()] nint bindInfo);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint GetBindString([global::System.Runtime.InteropServices.In()] uint stringType, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Out()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] ref string strings, [global::System.Runtime.InteropServices.In()] uint count, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Out()] ref uint fetched);
        }
        /// <summary>
        /// Values go to the control as integers. Member order does not matter, but the numbers must
        /// not change.
        /// </summary>
        public enum ExecOption
        {
            Default = 0,
            
            DontPromptUser = 2,
            
            PromptUser = 1,
            
            ShowHelp = 3,
        }
        [global::System.Runtime.InteropServices.ComImportAttribute()]
        [global::System.Runtime.InteropServices.GuidAttribute("79eac9ec-baf9-11ce-8c82-00aa004ba90b")]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        private interface IProtocolInfo
        {
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint ParseUrl([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string url, uint parseAction, uint parseFlags, nint result, uint resultLength, out uint resultWritten, uint reserved);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint CombineUrl([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string baseUrl, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string relativeUrl, uint combineFlags, nint result, uint resultLength, out uint resultWritten, uint reserved);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint CompareUrls([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string firstUrl, [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string secondUrl, uint compareFlags);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint QueryInfo([global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string url, uint queryOption, uint queryFlags, nint buffer, uint bufferLength, ref uint bufferWritten, uint reserved);
        }
        /// <summary>
        /// Each number is passed to the control as the command identifier, so renumbering a member
        /// changes which command runs.
        /// </summary>
        public enum CommandId
        {
            PrintTemplate = 46,
            
            ClearSelection = 18,
            
            PageFrame = 45,
            
            Copy = 12,
            
            Cut = 11,
            
            Find = 33,
            
            PrintTemplateSettings = 47,
            
            FontSize = 36,
            
            ShowFind = 32,
            
            ShowDownloadUi = 57,
            
            ShowPrivacy = 58,
            
            SecurityDisplay = 52,
            
            ZoomRange = 20,
            
            Title = 24,
            
            ShowPageSetup = 34,
            
            ShowPrint = 35,
            
            New = 2,
            
            FindNext = 31,
            
            ZoomLevel = 37,
            
            Open = 1,
            
            Options = 55,
            
            Layout = 56,
            
            PageSetup = 8,
            
            Paste = 13,
            
            PasteSpecial = 14,
            
            Encoding = 39,
            
            Print = 6,
            
            Refresh = 49,
            
            PrintPreview = 7,
            
            AutoComplete = 50,
            
            Properties = 10,
            
            Status = 38,
            
            Redo = 16,
            
            ProgressPosition = 22,
            
            Save = 3,
            
            SaveAs = 4,
            
            SaveCopy = 5,
            
            SelectAll = 17,
            
            Page = 29,
            
            Plugins = 51,
            
            DownloadState = 25,
            
            StopDownload = 26,
            
            ToolbarActivated = 27,
            
            PageActivated = 28,
            
            ProxyMode = 42,
            
            Language = 41,
            
            ShowHelpDialog = 59,
            
            Cookies = 43,
            
            ExecutionState = 44,
            
            ZoomSetting = 40,
            
            Spell = 9,
            
            ProgressText = 23,
            
            HistoryOptions = 30,
            
            Undo = 15,
            
            UpdateCommands = 21,
            
            PrintPreviewSettings = 48,
            
            ZoomCommand = 19,
        }
        /// <summary>
        /// HRESULTs are held as unsigned values because the PreserveSig methods return uint. A
        /// value with the top bit set is a failure; for example, ErrorNoInterface, 2147500034, is
        /// 0x80004002.
        /// </summary>
        private struct HResultCodes
        {
            internal const uint ResultOk = 0u;
            
            internal const uint ResultFalse = 1u;
            
            internal const uint ResultPending = 2147483658u;
            
            internal const uint ErrorNoInterface = 2147500034u;
            
            internal const uint ErrorNoAggregation = 2147746064u;
            
            internal const uint ErrorNotSupported = 2148270097u;
            
            internal const uint ErrorInvalidArg = 2148270086u;
            
            internal const uint ErrorUnexpected = 2148270099u;
        }
        /// <summary>
        /// The GUID is that of the standard COM class-factory interface, whose layout
        /// CreateInstance and LockServer follow.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImportAttribute()]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        [global::System.Runtime.InteropServices.GuidAttribute("00000001-0000-0000-C000-000000000046")]
        private interface IComUnknown
        {
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint CreateInstance([global::System.Runtime.InteropServices.In()] nint outer, [global::System.Runtime.InteropServices.In()] ref global::System.Guid interfaceId, out nint instance);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint LockServer([global::System.Runtime.InteropServices.In()] bool lockServer);
        }
        /// <summary>
        /// Cast from the command integer in the command-state event, where 0 is Back and 1 is
        /// Forward.
        /// </summary>
        [global::System.FlagsAttribute()]
        public enum CommandKind
        {
            Forward = 1,
            
            Back = 0,
            
            NoDirection = -1,
        }
        /// <summary>
        /// Only RegisterNameSpace keeps PreserveSig. The other methods throw COMException on a
        /// failing HRESULT. Member order must match the native vtable.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImportAttribute()]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        [global::System.Runtime.InteropServices.GuidAttribute("79eac9e7-baf9-11ce-8c82-00aa004ba90b")]
        private interface IProtocolRegistrar
        {
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint RegisterNameSpace([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] BrowserHost.IComUnknown factory, [global::System.Runtime.InteropServices.In()] ref global::System.Guid classId, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string protocol, [global::System.Runtime.InteropServices.In()] uint patternCount, [global::System.Runtime.InteropServices.In()] nint patterns, [global::System.Runtime.InteropServices.In()] uint reserved);
            void UnregisterNameSpace([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] BrowserHost.IComUnknown factory, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string protocol);
            void RegisterMimeFilter([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] BrowserHost.IComUnknown factory, [global::System.Runtime.InteropServices.In()] ref global::System.Guid classId, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string mimeType);
            void UnregisterMimeFilter([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] BrowserHost.IComUnknown factory, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string mimeType);
            void CreateBinding([global::System.Runtime.InteropServices.In()] nint bindContext, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string url, [global::System.Runtime.InteropServices.In()] nint outer, [global::System.Runtime.InteropServices.Out()] nint unknown, [global::System.Runtime.InteropServices.Out()] nint protocol, [global::System.Runtime.InteropServices.In()] uint options);
            void SetSessionOption([global::System.Runtime.InteropServices.In()] uint option, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPArray, SizeConst = 0)] byte[] buffer, [global::System.Runtime.InteropServices.In()] uint bufferLength, [global::System.Runtime.InteropServices.In()] uint reserved);
            void GetSessionOption([global::System.Runtime.InteropServices.In()] uint option, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Out()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPArray, SizeConst = 0)] byte[] buffer, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.Out()] ref uint bufferLength, [global::System.Runtime.InteropServices.In()] uint reserved);
        }
        /// <summary>
        /// Member order must match the native vtable, and all methods return the HRESULT directly.
        /// </summary>
        [global::System.Runtime.InteropServices.ComImportAttribute()]
        [global::System.Runtime.InteropServices.InterfaceTypeAttribute(global::System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
        [global::System.Runtime.InteropServices.GuidAttribute("79eac9e4-baf9-11ce-8c82-00aa004ba90b")]
        private interface IProtocolReader
        {
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint Start([global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.LPWStr)] string url, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] BrowserHost.IBindingHostInfo sink, [global::System.Runtime.InteropServices.In()] [global::System.Runtime.InteropServices.MarshalAsAttribute(global::System.Runtime.InteropServices.UnmanagedType.Interface)] BrowserHost.IUrlParseQuery bindInfo, [global::System.Runtime.InteropServices.In()] uint flags, [global::System.Runtime.InteropServices.In()] nint reserved);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint SetProtocolData([global::System.Runtime.InteropServices.In()] nint protocolData);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint ReportResult([global::System.Runtime.InteropServices.In()] uint reason, [global::System.Runtime.InteropServices.In()] uint options);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint CloseContent([global::System.Runtime.InteropServices.In()] uint options);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint FinishRead();
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint SuspendRead();
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint ReadData([global::System.Runtime.InteropServices.In()] nint buffer, [global::System.Runtime.InteropServices.In()] uint size, out uint read);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint SeekData([global::System.Runtime.InteropServices.In()] long move, [global::System.Runtime.InteropServices.In()] uint origin, out ulong newPosition);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint LockRequest([global::System.Runtime.InteropServices.In()] uint options);
            [global::System.Runtime.InteropServices.PreserveSigAttribute()]
            uint UnlockRequest();
        }
    }
}
