/*
 * Builds the application's main GTK window and connects it to a board link. The constructor first
 * runs Build for the static layout. It then loads the app settings, creates the menus, reads the
 * config description file and calls ShowDefaultDataTree. Each of these steps runs inside a
 * wrapper, so a failure hides the notebook and shows an error instead of stopping the constructor.
 * ShowDefaultDataTree replaces every notebook page with a fresh BoardTab, the generated config
 * tabs and an optional debug tab, and creates a new BoardLink over a new data tree. Config loads
 * and saves, data tree edits and FX3 upgrade callbacks update the header labels and progress bar,
 * and link callbacks are posted to the GTK main thread first.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Gdk;
using GLib;
using Gtk;
using Mono.Unix;
using UFE_PritaRel.Protocol;
using UFE_PritaRel.Scripting;
using UFE_PritaRel.USB;
using PritaRel;
using PritaRel.App;
using PritaRel.Board;
using PritaRel.Config;
using PritaRel.GuiTools;
using PritaRel.Tools;
using PritaRel.Graphics;

/// <summary>
/// Its public members let other code reach the current link, the settings, the scripting object,
/// the logo and the version information through this window.
/// </summary>
public class MainWindow : Gtk.Window, IGuiApplication
{
	/// <summary>
	/// Replaced on every ShowDefaultDataTree call and set to null when the window closes, so
	/// callers can see null.
	/// </summary>
	public BoardLink Link { get; private set; }
	/// <summary>
	/// Stays null until ShowDefaultDataTree has built the AppBoardTab, and points to a new object
	/// after each rebuild.
	/// </summary>
	public UFE_BaseSynchronization AppScriptingObject => m_appScripting;
	public ILibSettings LibSettings => m_appSettings;
	/// <summary>
	/// Forwards to whichever boardTab is current, so the value goes with the tab when
	/// ShowDefaultDataTree replaces it.
	/// </summary>
	public string DaqFilename
	{
		get { return boardTab.DaqFilename; }
		set { boardTab.DaqFilename = value; }
	}
	public Pixbuf DramedorLogo => imageDramedor.Pixbuf;
	/// <summary>
	/// Get-only, and the constructor sets it to null; nothing in this file gives it another value.
	/// </summary>
	public Action<bool> AppMonitoring { get; }
	/// <summary>
	/// Recomputed on every read from the location of the executing assembly.
	/// </summary>
	public Utils.AppAssemblyInfoId AppAssemblyInfo => Utils.GetAppAssemblyInfo(Assembly.GetExecutingAssembly().Location);
    /// <summary>
    /// The returned string and the out number both come straight from Utils.GetLibAssemblyVersion.
    /// </summary>
    public string LibAssemblyVersion(out int x_latestSvnReleased)
    {
        return Utils.GetLibAssemblyVersion(out x_latestSvnReleased);
    }
    /// <summary>
    /// Empty until a config is loaded or saved, and reset to empty by ShowDefaultDataTree.
    /// </summary>
    public string ConfigFilename { get; set; } = string.Empty;

    private LibMenu m_libMenu;
    private Settings<AppSettings.Application> m_appSettings;
    private AppMenu m_appMenu;
    private AppScripting m_appScripting;
    private AppBoardTab m_appBoardTab;

    /// <summary>
    /// The settings loader receives both settings file names, and JsonConverter receives the
    /// description file name.
    /// </summary>
    private const string m_descFilename = "config-desc.json";
    private const string m_settingsFilename = "app-settings.json";
    private const string m_settingsDefaultFilename = "app-settings-defaults.json";

    private Gtk.UIManager UIManager;
    private VBox vbox1;
    private MenuBar menubar;
    private HBox hbox8;
    private Fixed fixed2;
    private Label lblAppTitle;
    private Label lblVersion;
    private HBox hbox1;
    private Gtk.Image imageDramedor;
    private Fixed fixed1;
    private Gtk.Image imageUSB;
    private VBox vbox5;
    private Label lblConfigFile;
    private Label lblConfigDataFilename;
    private Label lblWarning;
    private Label lblProgress;
    private HBox hbox13;
    private ProgressBar progressBar;
    private Button butProgressCancel;
    private ScrolledWindow scrolledwindow1;
    private Notebook notebook;
    private BoardTab boardTab;
    private Label label1;

    public MainWindow() : base(Gtk.WindowType.Toplevel)
	{
		// Build must run first, because every widget field used below is created there.
		Build();
		Icon = BoardTab.LibIcon;

		imageUSB.Pixbuf = BoardTab.LibImageUsb;
		imageDramedor.Pixbuf = BoardTab.LibImageDramedor;

		// Actions handed to this MainThread are queued on the GTK main loop through
		// Gtk.Application.Invoke. They run there later, not synchronously on the calling thread.
		var l_mainThread = new MainThread(a => Gtk.Application.Invoke((x_sender, x_args) => { a.Invoke(); }));
		FlexibleMessageBox.MainThreadHandle = l_mainThread;
		var l_userInput = new UserInput((x_text, x_title, x_buttons) =>
		{
			return FlexibleMessageBox.Show(x_text, x_title, x_buttons);
		});

        // Needed for GLib exceptions
        AppDomain.CurrentDomain.UnhandledException += (sender, e) =>
        {
            // Shows the exception and then ends the process with exit code 1. If the thrown object
            // is not an Exception, the `as` cast passes null.
            l_userInput.ShowAlways(e.ExceptionObject as Exception, "An exception occurred");
            System.Environment.Exit(1);
        };
        // GLib reports exceptions thrown inside GTK signal callbacks here. Setting ExitApplication
        // to false keeps the application running after the dialog.
        ExceptionManager.UnhandledException += args =>
        {
            args.ExitApplication = false;
            l_userInput.ShowAlways(args.ExceptionObject as Exception, "An exception occurred");
        };

        // Runs one setup step and reports its failure instead of rethrowing, so the constructor
        // goes on to the next step. For example, a failing settings load shows "An error occurred
        // while reading the app settings!" and hides the notebook.
        Action<System.Action, string> l_exceptionHandler = (x_action,x_msg) =>
        {
            try { x_action.Invoke(); }
            catch (Exception x_e)
            {
                notebook.Hide();
                l_userInput.ShowAlways(x_e, $"An error occurred while {x_msg}!");
            }
        };

        // If this throws, m_appSettings stays null, so each later step that reads it also fails
        // and reports its own error.
        l_exceptionHandler(() => { m_appSettings = new Settings<AppSettings.Application>(m_settingsFilename, m_settingsDefaultFilename); },
            "reading the app settings");

        l_exceptionHandler(() =>
        {
            var l_accelGroup = new AccelGroup();
            AddAccelGroup(l_accelGroup);
            // When the DefaultConfigExtXML setting is true, the menu defaults to the XML
            // extension; otherwise it uses JSON.
            var l_filenameExt = m_appSettings.BoardLibSettings.Configuration.DefaultConfigExtXML
                ? ConfigFileExtension.XML
                : ConfigFileExtension.JSON;
            m_libMenu = new LibMenu(this, l_accelGroup, l_filenameExt);
            // Only the out number appears in the label, in parentheses right after the app version
            // with no space. The returned library version string is not used.
            LibAssemblyVersion(out var l_ver);
            lblVersion.Text =
                "Version: " + AppAssemblyInfo.Version + $"({l_ver})";

            // Unhooks the change handler while the loaded tree is copied in, so the copy does not
            // mark the file as modified. The finally block rehooks the handler and shows the
            // filename even if CopyFrom throws. Link is read when the event fires, so this always
            // targets the current link.
            m_libMenu.ConfigLoaded += (x_configFilename, x_dataTree) =>
            {
                Link.DataTree.ValueChanged -= OnDataTreeValueChanged;
                try
                {
                    Link.DataTree.CopyFrom(x_dataTree);
                }
                finally
                {
                    Link.DataTree.ValueChanged += OnDataTreeValueChanged;
                    UpdateFileName(x_configFilename);
                }
            };
            // x_changed keeps its default of false, so saving clears the "(modified)" label.
            m_libMenu.ConfigSaved += x_filename => UpdateFileName(x_filename);

            butProgressCancel.Visible = false;

            // Menus are added in this order: File, Util, App, Help. ShowAll is needed because
            // Build has already shown the window, so widgets added afterwards would stay hidden
            // without it.
            menubar.Add(m_libMenu.CreateFileMenu());
            menubar.Add(m_libMenu.CreateUtilMenu());
            m_appMenu = new AppMenu(this, m_appSettings.AppSettings);
            menubar.Add(m_appMenu.CreateAppMenu());
            menubar.Add(m_libMenu.CreateHelpMenu());
            menubar.ShowAll();
        }, "creating menus");

        AppMonitoring = null;
        // Stays null if loading the description fails, and ShowDefaultDataTree then receives null.
        DescTreeRoot l_descTree = null;

        l_exceptionHandler(() =>
        {
            // The SkipSanityCheck setting is passed to the description loader.
            l_descTree = JsonConverter.LoadConfigDescTree(m_descFilename, m_appSettings.BoardLibSettings.Configuration.SkipSanityCheck);
        }, "reading the config description file");

        l_exceptionHandler(() => { 
            ShowDefaultDataTree(l_descTree, l_mainThread, l_userInput); 
        }, "building GUI for config description");
}

	/// <summary>
	/// Connected to DeleteEvent in Build. Setting RetVal to true stops GTK from closing the window,
	/// which happens when CheckQuit returns false.
	/// </summary>
	protected void OnDeleteEvent(object sender, DeleteEventArgs a)
	{
		Console.WriteLine("OnDeleteEvent");
		Debug.WriteLine("OnDeleteEvent");

		if (!m_libMenu.CheckQuit())
		{
			a.RetVal = true;
		}
		else
		{
			try
			{
				// Errors from disposing the link are swallowed, so quitting still goes ahead.
				Link?.Dispose();
				Link = null;
			}
			catch
			{
				// ignored
			}

			a.RetVal = false;
			// Stops the GTK main loop after the window has agreed to close.
			Application.Quit();
		}
	}


	/// <summary>
	/// With x_changed true the caption reads "Config File (modified) : ", otherwise "Config File
	/// :". The markup for the name comes from GuiHelpers.
	/// </summary>
	private void UpdateFileName(string x_fileName, bool x_changed = false)
	{
		ConfigFilename = x_fileName;
		lblConfigDataFilename.Markup = GuiHelpers.SetFileNameMarkup(x_fileName, x_changed);
        lblConfigFile.Text = x_changed ? "Config File (modified) : " : "Config File :";
    }

    /// <summary>
    /// Tears down and rebuilds every notebook page and the board link from a description tree.
    /// </summary>
    private void ShowDefaultDataTree(DescTreeRoot x_descTree, MainThread x_mainThread, UserInput x_userInput)
    {
        // Saved before boardTab is replaced, because DaqFilename reads from the tab. The value is
        // handed to the new tab's Initialize below.
        var l_daqFilename = DaqFilename;
        Link = null;
        boardTab = null;
        
        notebook.HideAll();
        // Iterates over a snapshot, because Destroy removes each child from the notebook's live
        // collection.
        foreach (var i_child in notebook.Children.ToArray()) i_child.Destroy();

        UpdateFileName("");

        // A new data tree is built from the description. Its ValueChanged is hooked so that any
        // edit marks the config as modified.
        var l_root = new DataTreeRoot(x_descTree);
        l_root.ValueChanged += OnDataTreeValueChanged;
        // The description's application title fills both the bold 14-point header and the window
        // title.
        lblAppTitle.Markup = "<span font='14'><b>" + l_root.Desc.ApplicationTitle + "</b></span>";
 		Title = l_root.Desc.ApplicationTitle;
        boardTab = new BoardTab();
        // The warning label is shown only when the reported mismatch string is non-empty.
        boardTab.OnMismatchFwVersionDetected += x_mismatch => lblWarning.Visible = !string.IsNullOrEmpty(x_mismatch);
        // The USB image blinks in step with the DAQ blink events.
        boardTab.OnDaqBlink += x_on => imageUSB.Visible = x_on;
        boardTab.Events = Gdk.EventMask.ButtonPressMask;
        boardTab.Name = "boardTab1";
        lblWarning.Markup = "<span foreground=\"red\">Warning: XML config File is not directly compatible with FPGA firmware !</span>";
        boardTab.AutoBoardIdEnabled = m_appSettings.BoardLibSettings.BoardId.AutoBoardId;
         notebook.Add(boardTab);
        label1 = new Label();
        label1.Name = "label1";
        label1.LabelProp = Catalog.GetString("Board");
         notebook.SetTabLabel(boardTab, label1);
        // Protocol errors arrive asynchronously, so they are posted to the main thread before the
        // message is shown.
        Action<string> l_protocolException = x_msg => x_mainThread.RunOnMainThread(() => x_userInput.Show(x_msg, "Error during Protocol communication (asynchronous cmd/ans)", MessageSeverity.Error));

        // The factory builds a Protocol for each USB device and gives it the error callback. The
        // last lambda reads AutoBoardIdEnabled from whichever boardTab is current, and gives false
        // if there is none.
        Link = new BoardLink(l_root,m_appSettings.BoardLibSettings, x_usb => new Protocol(x_usb, l_protocolException), x_mainThread, x_userInput, () => boardTab?.AutoBoardIdEnabled ?? false);
        Link.OnDaqEnded += () => x_mainThread.RunOnMainThread(() => imageUSB.Visible = false);
        // Enable state reaches the board tab and both menus together, on the main thread.
        Link.OnGuiEnabled += x_en => x_mainThread.RunOnMainThread(() =>
        {
            boardTab.SetGuiEnable(x_en);
            m_libMenu.SetGuiEnable(x_en);
            m_appMenu.SetGuiEnable(x_en);
        }, false);
        Link.OnFx3UpgradeDone += OnFx3UpgradeDone;
        Link.OnFx3UpgradeStatus += OnFx3UpgradeStatus;

        // NoTitle is always set; AbsoluteChannel is added only when the board setting asks for it.
        var l_options = GuiGenerator.GenerationOptions.NoTitle;
        if (m_appSettings.AppSettings.Board.AbsoluteChannelIndex)
        {
            l_options |= GuiGenerator.GenerationOptions.AbsoluteChannel;
        }
        // Creates one tab for each GUI root. Its configure callback configures everything when
        // given null, and only the given array otherwise. A null result from the generator adds no
        // tab.
        foreach (var i_dataTreeArray in l_root.GuiRoots)
        {
            var l_tab = GuiGenerator.GenerateForConfig(i_dataTreeArray,
                x_dataTreeArray =>
                {
                    if (x_dataTreeArray == null) Link.BoardConfigure(ConfigureMode.AsyncAll);
                    else
                    {
                        Link.BoardConfigure(ConfigureMode.AsyncAll, new[] {x_dataTreeArray},true,true);
                    }
                },
                x_usr => Link.UpdateUserParameters(x_usr),
                l_options);
            if (l_tab != null)
            {
                notebook.Add(l_tab);
                notebook.SetTabLabel(l_tab, new Label(i_dataTreeArray.Name));
            }
        }

        // Runs after the link and config tabs exist, and restores the DAQ filename saved above.
        boardTab.Initialize(Link, LibSettings, l_daqFilename);

        //App Board tab
        var l_checkDaq = new AppBoardTab.CheckDaq()
        {
            m_resetCounters = m_appSettings.AppSettings.Readout.ResetCounters,
            m_resetFifo = m_appSettings.AppSettings.Readout.ResetFifo,
            m_resetSigStartReadout = m_appSettings.AppSettings.Readout.ResetSigStartReadout,
        };
        // The application panel is placed inside the board tab, and the scripting object wraps it,
        // so AppScriptingObject changes with every rebuild.
        m_appBoardTab = new AppBoardTab(boardTab.VboxApplication, l_checkDaq);
        m_appScripting = new AppScripting(m_appBoardTab);

        // DAQ options are applied again just before each DAQ start.
        Link.OnDaqBeforeStart += () => m_appBoardTab.SetDaqOptions(Link);

        // Scales the current USB image to 80 by 30 pixels.
        imageUSB.Pixbuf = imageUSB.Pixbuf.ScaleSimple(80, 30, Gdk.InterpType.Tiles);

        // The debug tab is added only when the Debug.TabVisible setting is true.
        if (m_appSettings.AppSettings.Debug.TabVisible)
        {
            var l_tabDebug = new DebugTab();
            l_tabDebug.Initialize(Link);
            l_tabDebug.Events = Gdk.EventMask.ButtonPressMask;
            l_tabDebug.Name = "debugTab1";
            notebook.Add(l_tabDebug);
            var l_labDebug = new Label();
            l_labDebug.Name = "label1";
            l_labDebug.LabelProp = Catalog.GetString("Debug");
            notebook.SetTabLabel(l_tabDebug, l_labDebug);
        }
                
        // The cast relies on every tab label being a Label, which holds for all the labels added
        // here. Each one gets 3 pixels of horizontal padding.
        foreach (var l_child in notebook.Children)
            (notebook.GetTabLabel(l_child) as Label).SetPadding(3, 0);

        // Shows the notebook again after the HideAll above.
        notebook.ShowAll();      
    }

    /// <summary>
    /// Any value change marks the menu's file as changed and keeps the current filename, adding the
    /// "(modified)" caption.
    /// </summary>
    private void OnDataTreeValueChanged(DataTreeVar x_dataTreeVar, object x_previousValue)
    {
        m_libMenu.FileChanged = true;
        UpdateFileName(ConfigFilename, true);
    }

    /// <summary>
    /// Fills the bar, shows the message, then hides the progress widgets and resets the bar to 0
    /// for the next upgrade.
    /// </summary>
    private void OnFx3UpgradeDone(string x_message)
    {
        Link.MainThread.RunOnMainThread(() =>
        {
            progressBar.Fraction = 1d;
            Link.UserInput.Show(x_message, "FX3 upgrade", MessageSeverity.Information);
            lblProgress.Visible = false;
            progressBar.Visible = false;
            progressBar.Fraction = 0d;
        },false);
    }

    /// <summary>
    /// x_value is read as a percentage, so 50 gives a fraction of 0.5.
    /// </summary>
    private void OnFx3UpgradeStatus(byte x_value, string x_message)
    {
        Link.MainThread.RunOnMainThread(() =>
        {
            lblProgress.Visible = true;
            progressBar.Visible = true;
            lblProgress.Text = $"EEPROM programming: {x_message}";
            progressBar.Fraction = x_value / 100d;
        },false);
    }

    /// <summary>
    /// Builds the static layout. vbox1 holds the menubar, the title and version row, the row with
    /// the logo, USB image and status column, and the scrolled notebook, in that order.
    /// </summary>
    protected virtual void Build()
    {
        // Stetic.Gui.Initialize only sets a one-time flag.
        Stetic.Gui.Initialize(this);
        UIManager = new Gtk.UIManager();
        var l_defaultGroup = new ActionGroup("Default");
        UIManager.InsertActionGroup(l_defaultGroup, 0);
        AddAccelGroup(UIManager.AccelGroup);
        Name = "MainWindow";
        Title = Catalog.GetString("MainWindow");
        WindowPosition = Gtk.WindowPosition.CenterOnParent;
        AllowShrink = true;
        DefaultWidth = 1200;
        DefaultHeight = 900;

        vbox1 = new VBox();
        vbox1.Name = "vbox1";
        vbox1.Spacing = 6;

        // The menubar starts empty; the constructor fills it once the settings are loaded.
        UIManager.AddUiFromString("<ui><menubar name='menubar'/></ui>");
        menubar = (MenuBar)UIManager.GetWidget("/menubar");
        menubar.Name = "menubar";
        vbox1.Add(menubar);
        var l_menubarChild = (Box.BoxChild)vbox1[menubar];
        l_menubarChild.Position = 0;
        l_menubarChild.Expand = false;
        l_menubarChild.Fill = false;

        hbox8 = new HBox();
        hbox8.Name = "hbox8";
        hbox8.Spacing = 6;

        fixed2 = new Fixed();
        fixed2.WidthRequest = 800;
        fixed2.Name = "fixed2";
        fixed2.HasWindow = false;

        lblAppTitle = new Label();
        lblAppTitle.Name = "lblAppTitle";
        lblAppTitle.Xalign = 0f;
        lblAppTitle.LabelProp = Catalog.GetString("AppTitle");
        fixed2.Add(lblAppTitle);
        var l_appTitleChild = (Fixed.FixedChild)fixed2[lblAppTitle];
        l_appTitleChild.X = 10;
        l_appTitleChild.Y = 8;
        hbox8.Add(fixed2);
        var l_fixed2Child = (Box.BoxChild)hbox8[fixed2];
        l_fixed2Child.Position = 0;
        l_fixed2Child.Expand = false;
        l_fixed2Child.Fill = false;

        lblVersion = new Label();
        lblVersion.Name = "lblVersion";
        lblVersion.Yalign = 1f;
        lblVersion.LabelProp = Catalog.GetString("Version");
        lblVersion.Justify = Justification.Right;
        hbox8.Add(lblVersion);
        var l_versionChild = (Box.BoxChild)hbox8[lblVersion];
        l_versionChild.Position = 1;
        l_versionChild.Expand = false;
        vbox1.Add(hbox8);
        var l_hbox8Child = (Box.BoxChild)vbox1[hbox8];
        l_hbox8Child.Position = 1;
        l_hbox8Child.Expand = false;
        l_hbox8Child.Fill = false;

        hbox1 = new HBox();
        hbox1.Name = "hbox1";
        hbox1.Spacing = 6;
        hbox1.BorderWidth = 2;

        imageDramedor = new Gtk.Image();
        imageDramedor.Name = "imageDramedor";
        hbox1.Add(imageDramedor);
        var l_imageDramedorChild = (Box.BoxChild)hbox1[imageDramedor];
        l_imageDramedorChild.Position = 0;
        l_imageDramedorChild.Expand = false;
        l_imageDramedorChild.Fill = false;

        fixed1 = new Fixed();
        fixed1.WidthRequest = 80;
        fixed1.HeightRequest = 80;
        fixed1.Name = "fixed1";
        fixed1.HasWindow = false;

        imageUSB = new Gtk.Image();
        imageUSB.WidthRequest = 80;
        imageUSB.HeightRequest = 80;
        imageUSB.Name = "imageUSB";
        imageUSB.Xalign = 0f;
        imageUSB.Yalign = 0f;
        fixed1.Add(imageUSB);
        hbox1.Add(fixed1);
        var l_fixed1Child = (Box.BoxChild)hbox1[fixed1];
        l_fixed1Child.Position = 1;
        l_fixed1Child.Expand = false;
        l_fixed1Child.Fill = false;

        vbox5 = new VBox();
        vbox5.Name = "vbox5";
        vbox5.Spacing = 6;

        lblConfigFile = new Label();
        lblConfigFile.Name = "lblConfigFile";
        lblConfigFile.Xalign = 0f;
        lblConfigFile.LabelProp = Catalog.GetString("Config File :");
        vbox5.Add(lblConfigFile);
        var l_configFileChild = (Box.BoxChild)vbox5[lblConfigFile];
        l_configFileChild.Position = 0;
        l_configFileChild.Expand = false;
        l_configFileChild.Fill = false;

        lblConfigDataFilename = new Label();
        lblConfigDataFilename.Name = "lblConfigDataFilename";
        lblConfigDataFilename.Xalign = 0f;
        lblConfigDataFilename.LabelProp = Catalog.GetString("FileName...");
        vbox5.Add(lblConfigDataFilename);
        var l_configDataFilenameChild = (Box.BoxChild)vbox5[lblConfigDataFilename];
        l_configDataFilenameChild.Position = 1;
        l_configDataFilenameChild.Expand = false;
        l_configDataFilenameChild.Fill = false;

        lblWarning = new Label();
        lblWarning.Name = "lblWarning";
        lblWarning.Xalign = 0f;
        lblWarning.LabelProp = Catalog.GetString("FW version warning...");
        vbox5.Add(lblWarning);
        var l_warningChild = (Box.BoxChild)vbox5[lblWarning];
        l_warningChild.Position = 2;
        l_warningChild.Expand = false;
        l_warningChild.Fill = false;

        lblProgress = new Label();
        lblProgress.Name = "lblProgress";
        lblProgress.Xalign = 0f;
        lblProgress.LabelProp = Catalog.GetString("CSV conversion :");
        vbox5.Add(lblProgress);
        var l_progressChild = (Box.BoxChild)vbox5[lblProgress];
        l_progressChild.Position = 3;
        l_progressChild.Expand = false;
        l_progressChild.Fill = false;

        hbox13 = new HBox();
        hbox13.Name = "hbox13";
        hbox13.Spacing = 6;

        progressBar = new ProgressBar();
        progressBar.Name = "progressBar";
        hbox13.Add(progressBar);
        var l_progressBarChild = (Box.BoxChild)hbox13[progressBar];
        l_progressBarChild.Position = 0;

        butProgressCancel = new Button();
        butProgressCancel.CanFocus = true;
        butProgressCancel.Name = "butProgressCancel";
        butProgressCancel.UseUnderline = true;
        butProgressCancel.Label = Catalog.GetString("Cancel");
        hbox13.Add(butProgressCancel);
        var l_cancelChild = (Box.BoxChild)hbox13[butProgressCancel];
        l_cancelChild.Position = 1;
        l_cancelChild.Expand = false;
        l_cancelChild.Fill = false;
        vbox5.Add(hbox13);
        var l_hbox13Child = (Box.BoxChild)vbox5[hbox13];
        l_hbox13Child.Position = 4;
        l_hbox13Child.Expand = false;
        l_hbox13Child.Fill = false;
        hbox1.Add(vbox5);
        var l_vbox5Child = (Box.BoxChild)hbox1[vbox5];
        l_vbox5Child.Position = 2;
        l_vbox5Child.Expand = false;
        l_vbox5Child.Fill = false;
        vbox1.Add(hbox1);
        var l_hbox1Child = (Box.BoxChild)vbox1[hbox1];
        l_hbox1Child.Position = 2;
        l_hbox1Child.Expand = false;
        l_hbox1Child.Fill = false;

        scrolledwindow1 = new ScrolledWindow();
        scrolledwindow1.CanFocus = true;
        scrolledwindow1.Name = "scrolledwindow1";
        scrolledwindow1.ShadowType = ShadowType.In;
        var l_viewport = new Viewport();
        l_viewport.ShadowType = ShadowType.None;

        notebook = new Notebook();
        notebook.CanFocus = true;
        notebook.Name = "notebook";
        notebook.CurrentPage = 0;
        notebook.BorderWidth = 2;

        // A placeholder board tab, which ShowDefaultDataTree destroys and replaces.
        boardTab = new BoardTab();
        boardTab.Events = Gdk.EventMask.ButtonPressMask;
        boardTab.Name = "boardTab";
        boardTab.AutoBoardIdEnabled = false;
        notebook.Add(boardTab);
        label1 = new Label();
        label1.Name = "label1";
        label1.LabelProp = Catalog.GetString("Board");
        notebook.SetTabLabel(boardTab, label1);
        label1.ShowAll();
        l_viewport.Add(notebook);
        scrolledwindow1.Add(l_viewport);
        vbox1.Add(scrolledwindow1);
        var l_scrolledChild = (Box.BoxChild)vbox1[scrolledwindow1];
        l_scrolledChild.Position = 3;
        Add(vbox1);
        // ShowAll runs first, then the USB image, warning and progress widgets are hidden, so each
        // appears only when an event shows it.
        if (Child != null)
        {
            Child.ShowAll();
        }
        imageUSB.Hide();
        lblWarning.Hide();
        lblProgress.Hide();
        progressBar.Hide();
        Show();
        DeleteEvent += OnDeleteEvent;
    }
}
