internal partial class SettingsDialog: System.Windows.Forms.Form {
   /// <summary>
   /// The graph control this dialog edits. Load copies its current settings into the controls, and
   /// OK writes them back. The constructor assigns it after InitializeComponent has run.
   /// </summary>
   private PriviNia.GraphCtrl graph;
   /// <summary>
   /// A staged copy of the 3d axes label font. No control displays it, so it lives in a field. The
   /// Font... button changes it and OK hands it to the graph. It is null from the constructor until
   /// Load fills it.
   /// </summary>
   private System.Drawing.Font axes3dFont;
   /// <summary>
   /// The staged 3d label color. The font dialog sets it together with axes3dFont, so the two
   /// always change as a pair.
   /// </summary>
   private System.Drawing.Color axes3dFontColor;
   /// <summary>
   /// The staged 2d axes label font. It follows the same lifecycle as axes3dFont: null until Load,
   /// replaced only by an OK in the font dialog, and pushed to the graph only by OK here.
   /// </summary>
   private System.Drawing.Font axes2dFont;
   private System.Drawing.Color axes2dFontColor;
   /// <summary>
   /// The staged LookAt label font and, on the next line, its color. Both are edited by the LookAt
   /// labels Font... button.
   /// </summary>
   private System.Drawing.Font lookAtLabelFont;
   private System.Drawing.Color lookAtLabelFontColor;
   /// <summary>
   /// The staged LookAt axis-name font and color, edited by the Names Font... button.
   /// </summary>
   private System.Drawing.Font lookAtNameFont;
   private System.Drawing.Color lookAtNameFontColor;
   /// <summary>
   /// DialogResult is set to Cancel in InitializeComponent, so this button closes the form without
   /// running any write-back. Every edit stays in the controls and staged fields and is discarded.
   /// </summary>
   private System.Windows.Forms.Button buttonCancel;
   /// <summary>
   /// DialogResult is set to OK, so the Click handler writes the settings to the graph and the form
   /// then closes with that result.
   /// </summary>
   private System.Windows.Forms.Button buttonOK;
   internal System.Windows.Forms.TabControl MainTabs;
   internal System.Windows.Forms.TabPage LightTab;
   private System.Windows.Forms.GroupBox groupBoxLightVector;
   /// <summary>
   /// Read-only. It only mirrors trackBarTilt, and the trackbar value, not this text, is what OK
   /// writes.
   /// </summary>
   private System.Windows.Forms.TextBox textBoxTilt;
   private System.Windows.Forms.TextBox textBoxDirection;
   private System.Windows.Forms.Label labelTilt;
   private System.Windows.Forms.Label labelDirection;
   /// <summary>
   /// Range -90 to 90. Load assigns the graph's tilt straight to Value, and a TrackBar throws if
   /// the value lies outside Minimum..Maximum, so the graph must hold a tilt in that range.
   /// </summary>
   private System.Windows.Forms.TrackBar trackBarTilt;
   /// <summary>
   /// Range 0 to 359 (Minimum is left at its default of 0). The same precondition applies as for
   /// tilt: the graph's direction must fall in this range when Load runs.
   /// </summary>
   private System.Windows.Forms.TrackBar trackBarDirection;
   private System.Windows.Forms.CheckBox checkBoxLightEnabled;
   private System.Windows.Forms.GroupBox groupBoxLightTypes;
   /// <summary>
   /// This button shows no text. Its BackColor is both the swatch the user sees and the stored
   /// diffuse color that OK reads.
   /// </summary>
   private System.Windows.Forms.Button buttonLightDiffuse;
   private System.Windows.Forms.Label labelDiffuse;
   private System.Windows.Forms.Button buttonLightAmbient;
   private System.Windows.Forms.Label labelAmbient;
   internal System.Windows.Forms.TabPage Axes3dTab;
   private System.Windows.Forms.GroupBox groupBoxAxes3d;
   private System.Windows.Forms.GroupBox groupBoxYZAxes;
   private System.Windows.Forms.CheckBox checkBoxAxes3dYZLeft;
   private System.Windows.Forms.CheckBox checkBoxAxes3dYZRight;
   private System.Windows.Forms.CheckBox checkBoxAxes3dYZMiddle;
   private System.Windows.Forms.GroupBox groupBoxXZAxes;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXZFront;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXZBack;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXZMiddle;
   private System.Windows.Forms.GroupBox groupBoxXYAxes;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXYBottom;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXYTop;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXYMiddle;
   private System.Windows.Forms.GroupBox groupBoxAxes3dLabels;
   private System.Windows.Forms.GroupBox groupBoxAxes3dZLabels;
   /// <summary>
   /// Free text, parsed only when OK is clicked. It is disabled while auto spacing is on, but it
   /// still holds a value, and OK still tries to apply it.
   /// </summary>
   private System.Windows.Forms.TextBox textBoxAxes3dZSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes3dZAutoSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes3dZAutoDP;
   /// <summary>
   /// Decimal places for the Z labels, from 0 to 6, starting at 1. Load casts the graph's value to
   /// decimal and assigns it, so a value above 6 would throw.
   /// </summary>
   private System.Windows.Forms.NumericUpDown numericUpDownAxes3dZDP;
   private System.Windows.Forms.CheckBox checkBoxAxes3dZLabelsVisible;
   private System.Windows.Forms.GroupBox groupBoxAxes3dYLabels;
   private System.Windows.Forms.TextBox textBoxAxes3dYSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes3dYAutoSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes3dYAutoDP;
   private System.Windows.Forms.NumericUpDown numericUpDownAxes3dYDP;
   private System.Windows.Forms.CheckBox checkBoxAxes3dYLabelsVisible;
   private System.Windows.Forms.GroupBox groupBoxAxes3dXLabels;
   private System.Windows.Forms.TextBox textBoxAxes3dXSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXAutoSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXAutoDP;
   private System.Windows.Forms.NumericUpDown numericUpDownAxes3dXDP;
   private System.Windows.Forms.CheckBox checkBoxAxes3dXLabelsVisible;
   private System.Windows.Forms.Button buttonAxes3dFont;
   private System.Windows.Forms.CheckBox checkBoxAxes3dVisible;
   private System.Windows.Forms.Button buttonAxes3dLineColor;
   private System.Windows.Forms.Label labelAxes3dLineColor;
   internal System.Windows.Forms.TabPage CameraTab;
   private System.Windows.Forms.GroupBox groupBoxCameraSettings;
   /// <summary>
   /// Field of view from 10 to 120, starting at 45. Load assigns the graph's FovAngle directly, so
   /// it must lie in this range.
   /// </summary>
   private System.Windows.Forms.NumericUpDown numericUpDownCameraFOV;
   private System.Windows.Forms.Label labelCameraFOV;
   /// <summary>
   /// Far plane from 1 to 1,000,000, starting at 100000.
   /// </summary>
   private System.Windows.Forms.NumericUpDown numericUpDownCameraFarPlane;
   private System.Windows.Forms.Label labelCameraFarPlane;
   /// <summary>
   /// Near plane. The decimal constructor's last int carries the scale in bits 16–23, and 131072
   /// means scale 2. So the minimum and increment are 0.01, the maximum is 10 and the start value
   /// 100 becomes 1.00.
   /// </summary>
   private System.Windows.Forms.NumericUpDown numericUpDownCameraNearPlane;
   private System.Windows.Forms.Label labelCameraNearPlane;
   private System.Windows.Forms.Button buttonCameraSetDefaults;
   private System.Windows.Forms.TabPage tabPageLookAt;
   private System.Windows.Forms.GroupBox groupBoxLookAt;
   /// <summary>
   /// Axes size in percent, from 1 up to the default maximum of 100, starting at 35.
   /// </summary>
   private System.Windows.Forms.NumericUpDown numericUpDownLookAtAxesSize;
   /// <summary>
   /// Line size in percent, from 0.01 to 10 with two decimals, using the same scale-2 decimal
   /// encoding as the near plane. Its start value is 0.01.
   /// </summary>
   private System.Windows.Forms.NumericUpDown numericUpDownLookAtLineSize;
   private System.Windows.Forms.Label labelLookAtAxesSize;
   private System.Windows.Forms.GroupBox groupBoxLookAtNames;
   private System.Windows.Forms.TextBox textBoxLookAtZName;
   private System.Windows.Forms.Label labelLookAtZName;
   private System.Windows.Forms.TextBox textBoxLookAtYName;
   private System.Windows.Forms.Label labelLookAtYName;
   private System.Windows.Forms.TextBox textBoxLookAtXName;
   private System.Windows.Forms.Label labelLookAtXName;
   private System.Windows.Forms.CheckBox checkBoxLookAtNamesVisible;
   private System.Windows.Forms.Button buttonLookAtNameFont;
   private System.Windows.Forms.Label labelLookAtLineSize;
   private System.Windows.Forms.GroupBox groupBoxLookAtLabels;
   private System.Windows.Forms.CheckBox checkBoxLookAtLabelsVisible;
   private System.Windows.Forms.Button buttonLookAtLabelFont;
   private System.Windows.Forms.Button buttonLookAtLineColor;
   private System.Windows.Forms.Label labelLookAtLineColor;
   private System.Windows.Forms.CheckBox checkBoxLookAtVisible;
   /// <summary>
   /// Filled with five blank 16x16 bitmaps that carry only key names. The tabs choose their icons
   /// through ImageIndex 0–3.
   /// </summary>
   private System.Windows.Forms.ImageList imageList;
   /// <summary>
   /// One color dialog is shared by every color button. Each handler seeds Color from its own
   /// button first, so the previous pick from another button never shows up as the initial color.
   /// </summary>
   private System.Windows.Forms.ColorDialog colorDialog;
   /// <summary>
   /// One font dialog is shared by the four Font... buttons. Each handler sets ShowColor, Font and
   /// Color before showing it, so no state carries over between buttons.
   /// </summary>
   private System.Windows.Forms.FontDialog fontDialog;
   private System.Windows.Forms.Button buttonDrawBackColor;
   private System.Windows.Forms.Label labelBackColor;
   private System.Windows.Forms.TabPage tabPageAxes2d;
   private System.Windows.Forms.GroupBox groupBoxAxes2d;
   private System.Windows.Forms.GroupBox groupBoxAxes2dLabels;
   private System.Windows.Forms.GroupBox groupBoxAxes2dZLabels;
   private System.Windows.Forms.TextBox textBoxAxes2dZSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes2dZAutoSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes2dZAutoDP;
   private System.Windows.Forms.NumericUpDown numericUpDownAxes2dZDP;
   private System.Windows.Forms.CheckBox checkBoxAxes2dZLabelsVisible;
   private System.Windows.Forms.GroupBox groupBoxAxes2dYLabels;
   private System.Windows.Forms.TextBox textBoxAxes2dYSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes2dYAutoSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes2dYAutoDP;
   private System.Windows.Forms.NumericUpDown numericUpDownAxes2dYDP;
   private System.Windows.Forms.CheckBox checkBoxAxes2dYLabelsVisible;
   private System.Windows.Forms.GroupBox groupBoxAxes2dXLabels;
   private System.Windows.Forms.TextBox textBoxAxes2dXSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes2dXAutoSpacing;
   private System.Windows.Forms.CheckBox checkBoxAxes2dXAutoDP;
   private System.Windows.Forms.NumericUpDown numericUpDownAxes2dXDP;
   private System.Windows.Forms.CheckBox checkBoxAxes2dXLabelsVisible;
   private System.Windows.Forms.Button buttonAxes2dFont;
   private System.Windows.Forms.CheckBox checkBoxAxes2dVisible;
   private System.Windows.Forms.Button buttonAxes2dLineColor;
   private System.Windows.Forms.Label labelAxes2dLineColor;
   /// <summary>
   /// The container that owns imageList. DisposeComponents releases it, which is why the form's
   /// Dispose goes through that method.
   /// </summary>
   private System.ComponentModel.IContainer components = null;
   /// <summary>
   /// Builds the whole control tree. Every control is created first. Layout is then suspended, and
   /// BeginInit is called on the trackbars and numeric boxes, so that the Minimum, Maximum and
   /// Value assignments below can come in any order without range checks or relayouts firing
   /// midway. Properties are set, event handlers are wired and everything is resumed at the end.
   /// Because the handlers are attached here, any later value assignment, including those in Load,
   /// raises them.
   /// </summary>
   private void InitializeComponent() {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsDialog));
      buttonCancel = new System.Windows.Forms.Button();
      buttonOK = new System.Windows.Forms.Button();
      MainTabs = new System.Windows.Forms.TabControl();
      LightTab = new System.Windows.Forms.TabPage();
      buttonDrawBackColor = new System.Windows.Forms.Button();
      labelBackColor = new System.Windows.Forms.Label();
      groupBoxLightVector = new System.Windows.Forms.GroupBox();
      textBoxTilt = new System.Windows.Forms.TextBox();
      textBoxDirection = new System.Windows.Forms.TextBox();
      labelTilt = new System.Windows.Forms.Label();
      labelDirection = new System.Windows.Forms.Label();
      trackBarTilt = new System.Windows.Forms.TrackBar();
      trackBarDirection = new System.Windows.Forms.TrackBar();
      checkBoxLightEnabled = new System.Windows.Forms.CheckBox();
      groupBoxLightTypes = new System.Windows.Forms.GroupBox();
      buttonLightDiffuse = new System.Windows.Forms.Button();
      labelDiffuse = new System.Windows.Forms.Label();
      buttonLightAmbient = new System.Windows.Forms.Button();
      labelAmbient = new System.Windows.Forms.Label();
      tabPageAxes2d = new System.Windows.Forms.TabPage();
      groupBoxAxes2d = new System.Windows.Forms.GroupBox();
      groupBoxAxes2dLabels = new System.Windows.Forms.GroupBox();
      groupBoxAxes2dZLabels = new System.Windows.Forms.GroupBox();
      textBoxAxes2dZSpacing = new System.Windows.Forms.TextBox();
      checkBoxAxes2dZAutoSpacing = new System.Windows.Forms.CheckBox();
      checkBoxAxes2dZAutoDP = new System.Windows.Forms.CheckBox();
      numericUpDownAxes2dZDP = new System.Windows.Forms.NumericUpDown();
      checkBoxAxes2dZLabelsVisible = new System.Windows.Forms.CheckBox();
      groupBoxAxes2dYLabels = new System.Windows.Forms.GroupBox();
      textBoxAxes2dYSpacing = new System.Windows.Forms.TextBox();
      checkBoxAxes2dYAutoSpacing = new System.Windows.Forms.CheckBox();
      checkBoxAxes2dYAutoDP = new System.Windows.Forms.CheckBox();
      numericUpDownAxes2dYDP = new System.Windows.Forms.NumericUpDown();
      checkBoxAxes2dYLabelsVisible = new System.Windows.Forms.CheckBox();
      groupBoxAxes2dXLabels = new System.Windows.Forms.GroupBox();
      textBoxAxes2dXSpacing = new System.Windows.Forms.TextBox();
      checkBoxAxes2dXAutoSpacing = new System.Windows.Forms.CheckBox();
      checkBoxAxes2dXAutoDP = new System.Windows.Forms.CheckBox();
      numericUpDownAxes2dXDP = new System.Windows.Forms.NumericUpDown();
      checkBoxAxes2dXLabelsVisible = new System.Windows.Forms.CheckBox();
      buttonAxes2dFont = new System.Windows.Forms.Button();
      checkBoxAxes2dVisible = new System.Windows.Forms.CheckBox();
      buttonAxes2dLineColor = new System.Windows.Forms.Button();
      labelAxes2dLineColor = new System.Windows.Forms.Label();
      Axes3dTab = new System.Windows.Forms.TabPage();
      groupBoxAxes3d = new System.Windows.Forms.GroupBox();
      groupBoxYZAxes = new System.Windows.Forms.GroupBox();
      checkBoxAxes3dYZLeft = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dYZRight = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dYZMiddle = new System.Windows.Forms.CheckBox();
      groupBoxXZAxes = new System.Windows.Forms.GroupBox();
      checkBoxAxes3dXZFront = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dXZBack = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dXZMiddle = new System.Windows.Forms.CheckBox();
      groupBoxXYAxes = new System.Windows.Forms.GroupBox();
      checkBoxAxes3dXYBottom = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dXYTop = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dXYMiddle = new System.Windows.Forms.CheckBox();
      groupBoxAxes3dLabels = new System.Windows.Forms.GroupBox();
      groupBoxAxes3dZLabels = new System.Windows.Forms.GroupBox();
      textBoxAxes3dZSpacing = new System.Windows.Forms.TextBox();
      checkBoxAxes3dZAutoSpacing = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dZAutoDP = new System.Windows.Forms.CheckBox();
      numericUpDownAxes3dZDP = new System.Windows.Forms.NumericUpDown();
      checkBoxAxes3dZLabelsVisible = new System.Windows.Forms.CheckBox();
      groupBoxAxes3dYLabels = new System.Windows.Forms.GroupBox();
      textBoxAxes3dYSpacing = new System.Windows.Forms.TextBox();
      checkBoxAxes3dYAutoSpacing = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dYAutoDP = new System.Windows.Forms.CheckBox();
      numericUpDownAxes3dYDP = new System.Windows.Forms.NumericUpDown();
      checkBoxAxes3dYLabelsVisible = new System.Windows.Forms.CheckBox();
      groupBoxAxes3dXLabels = new System.Windows.Forms.GroupBox();
      textBoxAxes3dXSpacing = new System.Windows.Forms.TextBox();
      checkBoxAxes3dXAutoSpacing = new System.Windows.Forms.CheckBox();
      checkBoxAxes3dXAutoDP = new System.Windows.Forms.CheckBox();
      numericUpDownAxes3dXDP = new System.Windows.Forms.NumericUpDown();
      checkBoxAxes3dXLabelsVisible = new System.Windows.Forms.CheckBox();
      buttonAxes3dFont = new System.Windows.Forms.Button();
      checkBoxAxes3dVisible = new System.Windows.Forms.CheckBox();
      buttonAxes3dLineColor = new System.Windows.Forms.Button();
      labelAxes3dLineColor = new System.Windows.Forms.Label();
      CameraTab = new System.Windows.Forms.TabPage();
      groupBoxCameraSettings = new System.Windows.Forms.GroupBox();
      numericUpDownCameraFOV = new System.Windows.Forms.NumericUpDown();
      labelCameraFOV = new System.Windows.Forms.Label();
      numericUpDownCameraFarPlane = new System.Windows.Forms.NumericUpDown();
      labelCameraFarPlane = new System.Windows.Forms.Label();
      numericUpDownCameraNearPlane = new System.Windows.Forms.NumericUpDown();
      labelCameraNearPlane = new System.Windows.Forms.Label();
      buttonCameraSetDefaults = new System.Windows.Forms.Button();
      tabPageLookAt = new System.Windows.Forms.TabPage();
      groupBoxLookAt = new System.Windows.Forms.GroupBox();
      numericUpDownLookAtAxesSize = new System.Windows.Forms.NumericUpDown();
      numericUpDownLookAtLineSize = new System.Windows.Forms.NumericUpDown();
      labelLookAtAxesSize = new System.Windows.Forms.Label();
      groupBoxLookAtNames = new System.Windows.Forms.GroupBox();
      textBoxLookAtZName = new System.Windows.Forms.TextBox();
      labelLookAtZName = new System.Windows.Forms.Label();
      textBoxLookAtYName = new System.Windows.Forms.TextBox();
      labelLookAtYName = new System.Windows.Forms.Label();
      textBoxLookAtXName = new System.Windows.Forms.TextBox();
      labelLookAtXName = new System.Windows.Forms.Label();
      checkBoxLookAtNamesVisible = new System.Windows.Forms.CheckBox();
      buttonLookAtNameFont = new System.Windows.Forms.Button();
      labelLookAtLineSize = new System.Windows.Forms.Label();
      groupBoxLookAtLabels = new System.Windows.Forms.GroupBox();
      checkBoxLookAtLabelsVisible = new System.Windows.Forms.CheckBox();
      buttonLookAtLabelFont = new System.Windows.Forms.Button();
      buttonLookAtLineColor = new System.Windows.Forms.Button();
      labelLookAtLineColor = new System.Windows.Forms.Label();
      checkBoxLookAtVisible = new System.Windows.Forms.CheckBox();
      imageList = new System.Windows.Forms.ImageList(components);
      colorDialog = new System.Windows.Forms.ColorDialog();
      fontDialog = new System.Windows.Forms.FontDialog();
      MainTabs.SuspendLayout();
      LightTab.SuspendLayout();
      groupBoxLightVector.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)trackBarTilt).BeginInit();
      ((System.ComponentModel.ISupportInitialize)trackBarDirection).BeginInit();
      groupBoxLightTypes.SuspendLayout();
      tabPageAxes2d.SuspendLayout();
      groupBoxAxes2d.SuspendLayout();
      groupBoxAxes2dLabels.SuspendLayout();
      groupBoxAxes2dZLabels.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes2dZDP).BeginInit();
      groupBoxAxes2dYLabels.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes2dYDP).BeginInit();
      groupBoxAxes2dXLabels.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes2dXDP).BeginInit();
      Axes3dTab.SuspendLayout();
      groupBoxAxes3d.SuspendLayout();
      groupBoxYZAxes.SuspendLayout();
      groupBoxXZAxes.SuspendLayout();
      groupBoxXYAxes.SuspendLayout();
      groupBoxAxes3dLabels.SuspendLayout();
      groupBoxAxes3dZLabels.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes3dZDP).BeginInit();
      groupBoxAxes3dYLabels.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes3dYDP).BeginInit();
      groupBoxAxes3dXLabels.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes3dXDP).BeginInit();
      CameraTab.SuspendLayout();
      groupBoxCameraSettings.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownCameraFOV).BeginInit();
      ((System.ComponentModel.ISupportInitialize)numericUpDownCameraFarPlane).BeginInit();
      ((System.ComponentModel.ISupportInitialize)numericUpDownCameraNearPlane).BeginInit();
      tabPageLookAt.SuspendLayout();
      groupBoxLookAt.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownLookAtAxesSize).BeginInit();
      ((System.ComponentModel.ISupportInitialize)numericUpDownLookAtLineSize).BeginInit();
      groupBoxLookAtNames.SuspendLayout();
      groupBoxLookAtLabels.SuspendLayout();
      SuspendLayout();
      buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      buttonCancel.Location = new System.Drawing.Point(410, 41);
      buttonCancel.Name = "buttonCancel";
      buttonCancel.Size = new System.Drawing.Size(75, 23);
      buttonCancel.TabIndex = 4;
      buttonCancel.Text = "Cancel";
      buttonCancel.UseVisualStyleBackColor = true;
      buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
      buttonOK.Location = new System.Drawing.Point(410, 12);
      buttonOK.Name = "buttonOK";
      buttonOK.Size = new System.Drawing.Size(75, 23);
      buttonOK.TabIndex = 3;
      buttonOK.Text = "OK";
      buttonOK.UseVisualStyleBackColor = true;
      buttonOK.Click += new System.EventHandler(buttonOK_Click);
      MainTabs.Controls.Add(LightTab);
      MainTabs.Controls.Add(tabPageAxes2d);
      MainTabs.Controls.Add(Axes3dTab);
      MainTabs.Controls.Add(CameraTab);
      MainTabs.Controls.Add(tabPageLookAt);
      MainTabs.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      MainTabs.ImageList = imageList;
      MainTabs.Location = new System.Drawing.Point(12, 12);
      MainTabs.Multiline = true;
      MainTabs.Name = "tabControl";
      MainTabs.SelectedIndex = 0;
      MainTabs.Size = new System.Drawing.Size(381, 423);
      MainTabs.TabIndex = 5;
      LightTab.BackColor = System.Drawing.Color.Transparent;
      LightTab.Controls.Add(buttonDrawBackColor);
      LightTab.Controls.Add(labelBackColor);
      LightTab.Controls.Add(groupBoxLightVector);
      LightTab.Controls.Add(checkBoxLightEnabled);
      LightTab.Controls.Add(groupBoxLightTypes);
      LightTab.ForeColor = System.Drawing.SystemColors.ControlText;
      LightTab.ImageIndex = 0;
      LightTab.Location = new System.Drawing.Point(4, 23);
      LightTab.Name = "tabPageLight";
      LightTab.Padding = new System.Windows.Forms.Padding(3);
      LightTab.Size = new System.Drawing.Size(373, 396);
      LightTab.TabIndex = 0;
      LightTab.Text = "Light";
      LightTab.UseVisualStyleBackColor = true;
      buttonDrawBackColor.Location = new System.Drawing.Point(288, 44);
      buttonDrawBackColor.Name = "buttonDrawBackColor";
      buttonDrawBackColor.Size = new System.Drawing.Size(47, 23);
      buttonDrawBackColor.TabIndex = 4;
      buttonDrawBackColor.UseVisualStyleBackColor = true;
      buttonDrawBackColor.Click += new System.EventHandler(buttonDrawBackColor_Click);
      labelBackColor.AutoSize = true;
      labelBackColor.Location = new System.Drawing.Point(196, 49);
      labelBackColor.Name = "label3";
      labelBackColor.Size = new System.Drawing.Size(65, 13);
      labelBackColor.TabIndex = 3;
      labelBackColor.Text = "Back Color :";
      groupBoxLightVector.Controls.Add(textBoxTilt);
      groupBoxLightVector.Controls.Add(textBoxDirection);
      groupBoxLightVector.Controls.Add(labelTilt);
      groupBoxLightVector.Controls.Add(labelDirection);
      groupBoxLightVector.Controls.Add(trackBarTilt);
      groupBoxLightVector.Controls.Add(trackBarDirection);
      groupBoxLightVector.Location = new System.Drawing.Point(6, 113);
      groupBoxLightVector.Name = "groupBox2";
      groupBoxLightVector.Size = new System.Drawing.Size(147, 164);
      groupBoxLightVector.TabIndex = 2;
      groupBoxLightVector.TabStop = false;
      groupBoxLightVector.Text = "Light Vector";
      textBoxTilt.Location = new System.Drawing.Point(94, 98);
      textBoxTilt.Name = "textBoxTilt";
      textBoxTilt.ReadOnly = true;
      textBoxTilt.Size = new System.Drawing.Size(47, 20);
      textBoxTilt.TabIndex = 4;
      textBoxDirection.Location = new System.Drawing.Point(93, 19);
      textBoxDirection.Name = "textBoxDirection";
      textBoxDirection.ReadOnly = true;
      textBoxDirection.Size = new System.Drawing.Size(47, 20);
      textBoxDirection.TabIndex = 1;
      labelTilt.AutoSize = true;
      labelTilt.Location = new System.Drawing.Point(7, 101);
      labelTilt.Name = "label5";
      labelTilt.Size = new System.Drawing.Size(54, 13);
      labelTilt.TabIndex = 3;
      labelTilt.Text = "Tilt (deg) :";
      labelDirection.AutoSize = true;
      labelDirection.Location = new System.Drawing.Point(7, 22);
      labelDirection.Name = "label4";
      labelDirection.Size = new System.Drawing.Size(82, 13);
      labelDirection.TabIndex = 0;
      labelDirection.Text = "Direction (deg) :";
      trackBarTilt.AutoSize = false;
      trackBarTilt.Location = new System.Drawing.Point(6, 124);
      trackBarTilt.Maximum = 90;
      trackBarTilt.Minimum = -90;
      trackBarTilt.Name = "trackBarTilt";
      trackBarTilt.Size = new System.Drawing.Size(134, 34);
      trackBarTilt.TabIndex = 5;
      trackBarTilt.TickFrequency = 10;
      trackBarTilt.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      trackBarTilt.ValueChanged += new System.EventHandler(trackBarTilt_ValueChanged);
      trackBarDirection.AutoSize = false;
      trackBarDirection.Location = new System.Drawing.Point(6, 45);
      trackBarDirection.Maximum = 359;
      trackBarDirection.Name = "trackBarDirection";
      trackBarDirection.Size = new System.Drawing.Size(134, 34);
      trackBarDirection.TabIndex = 2;
      trackBarDirection.TickFrequency = 10;
      trackBarDirection.TickStyle = System.Windows.Forms.TickStyle.TopLeft;
      trackBarDirection.ValueChanged += new System.EventHandler(trackBarDirection_ValueChanged);
      checkBoxLightEnabled.AutoSize = true;
      checkBoxLightEnabled.Location = new System.Drawing.Point(15, 6);
      checkBoxLightEnabled.Name = "checkBoxLightEnabled";
      checkBoxLightEnabled.Size = new System.Drawing.Size(65, 17);
      checkBoxLightEnabled.TabIndex = 0;
      checkBoxLightEnabled.Text = "Enabled";
      checkBoxLightEnabled.UseVisualStyleBackColor = true;
      checkBoxLightEnabled.CheckedChanged += new System.EventHandler(checkBoxLightEnabled_CheckedChanged);
      groupBoxLightTypes.Controls.Add(buttonLightDiffuse);
      groupBoxLightTypes.Controls.Add(labelDiffuse);
      groupBoxLightTypes.Controls.Add(buttonLightAmbient);
      groupBoxLightTypes.Controls.Add(labelAmbient);
      groupBoxLightTypes.ForeColor = System.Drawing.SystemColors.ControlText;
      groupBoxLightTypes.Location = new System.Drawing.Point(6, 29);
      groupBoxLightTypes.Name = "groupBox1";
      groupBoxLightTypes.Size = new System.Drawing.Size(147, 78);
      groupBoxLightTypes.TabIndex = 1;
      groupBoxLightTypes.TabStop = false;
      groupBoxLightTypes.Text = "Light Types";
      buttonLightDiffuse.Location = new System.Drawing.Point(93, 44);
      buttonLightDiffuse.Name = "buttonLightDiffuse";
      buttonLightDiffuse.Size = new System.Drawing.Size(47, 23);
      buttonLightDiffuse.TabIndex = 3;
      buttonLightDiffuse.UseVisualStyleBackColor = true;
      buttonLightDiffuse.Click += new System.EventHandler(buttonLightDiffuse_Click);
      labelDiffuse.AutoSize = true;
      labelDiffuse.Location = new System.Drawing.Point(7, 49);
      labelDiffuse.Name = "label2";
      labelDiffuse.Size = new System.Drawing.Size(46, 13);
      labelDiffuse.TabIndex = 2;
      labelDiffuse.Text = "Diffuse :";
      buttonLightAmbient.Location = new System.Drawing.Point(93, 15);
      buttonLightAmbient.Name = "buttonLightAmbient";
      buttonLightAmbient.Size = new System.Drawing.Size(47, 23);
      buttonLightAmbient.TabIndex = 1;
      buttonLightAmbient.UseVisualStyleBackColor = true;
      buttonLightAmbient.Click += new System.EventHandler(buttonLightAmbient_Click);
      labelAmbient.AutoSize = true;
      labelAmbient.Location = new System.Drawing.Point(7, 20);
      labelAmbient.Name = "label1";
      labelAmbient.Size = new System.Drawing.Size(51, 13);
      labelAmbient.TabIndex = 0;
      labelAmbient.Text = "Ambient :";
      tabPageAxes2d.Controls.Add(groupBoxAxes2d);
      tabPageAxes2d.ImageIndex = 1;
      tabPageAxes2d.Location = new System.Drawing.Point(4, 23);
      tabPageAxes2d.Name = "tabPageAxes2d";
      tabPageAxes2d.Size = new System.Drawing.Size(373, 396);
      tabPageAxes2d.TabIndex = 4;
      tabPageAxes2d.Text = "Axes 2d";
      tabPageAxes2d.UseVisualStyleBackColor = true;
      groupBoxAxes2d.Controls.Add(groupBoxAxes2dLabels);
      groupBoxAxes2d.Controls.Add(checkBoxAxes2dVisible);
      groupBoxAxes2d.Controls.Add(buttonAxes2dLineColor);
      groupBoxAxes2d.Controls.Add(labelAxes2dLineColor);
      groupBoxAxes2d.Location = new System.Drawing.Point(3, 6);
      groupBoxAxes2d.Name = "groupBox12";
      groupBoxAxes2d.Size = new System.Drawing.Size(364, 383);
      groupBoxAxes2d.TabIndex = 1;
      groupBoxAxes2d.TabStop = false;
      groupBoxAxes2d.Text = "Axes 2d";
      groupBoxAxes2dLabels.Controls.Add(groupBoxAxes2dZLabels);
      groupBoxAxes2dLabels.Controls.Add(groupBoxAxes2dYLabels);
      groupBoxAxes2dLabels.Controls.Add(groupBoxAxes2dXLabels);
      groupBoxAxes2dLabels.Controls.Add(buttonAxes2dFont);
      groupBoxAxes2dLabels.Location = new System.Drawing.Point(165, 19);
      groupBoxAxes2dLabels.Name = "groupBox19";
      groupBoxAxes2dLabels.Size = new System.Drawing.Size(193, 353);
      groupBoxAxes2dLabels.TabIndex = 6;
      groupBoxAxes2dLabels.TabStop = false;
      groupBoxAxes2dLabels.Text = "Labels";
      groupBoxAxes2dZLabels.Controls.Add(textBoxAxes2dZSpacing);
      groupBoxAxes2dZLabels.Controls.Add(checkBoxAxes2dZAutoSpacing);
      groupBoxAxes2dZLabels.Controls.Add(checkBoxAxes2dZAutoDP);
      groupBoxAxes2dZLabels.Controls.Add(numericUpDownAxes2dZDP);
      groupBoxAxes2dZLabels.Controls.Add(checkBoxAxes2dZLabelsVisible);
      groupBoxAxes2dZLabels.Location = new System.Drawing.Point(7, 249);
      groupBoxAxes2dZLabels.Name = "groupBox20";
      groupBoxAxes2dZLabels.Size = new System.Drawing.Size(180, 97);
      groupBoxAxes2dZLabels.TabIndex = 3;
      groupBoxAxes2dZLabels.TabStop = false;
      groupBoxAxes2dZLabels.Text = "Z Labels";
      textBoxAxes2dZSpacing.Location = new System.Drawing.Point(104, 40);
      textBoxAxes2dZSpacing.Name = "textBoxAxes2dZSpacing";
      textBoxAxes2dZSpacing.Size = new System.Drawing.Size(63, 20);
      textBoxAxes2dZSpacing.TabIndex = 2;
      checkBoxAxes2dZAutoSpacing.AutoSize = true;
      checkBoxAxes2dZAutoSpacing.Location = new System.Drawing.Point(9, 42);
      checkBoxAxes2dZAutoSpacing.Name = "checkBoxAxes2dZAutoSpacing";
      checkBoxAxes2dZAutoSpacing.Size = new System.Drawing.Size(88, 17);
      checkBoxAxes2dZAutoSpacing.TabIndex = 1;
      checkBoxAxes2dZAutoSpacing.Text = "Auto spacing";
      checkBoxAxes2dZAutoSpacing.UseVisualStyleBackColor = true;
      checkBoxAxes2dZAutoSpacing.CheckedChanged += new System.EventHandler(axes2dAutoOption_CheckedChanged);
      checkBoxAxes2dZAutoDP.AutoSize = true;
      checkBoxAxes2dZAutoDP.Location = new System.Drawing.Point(9, 67);
      checkBoxAxes2dZAutoDP.Name = "checkBoxAxes2dZAutoDP";
      checkBoxAxes2dZAutoDP.Size = new System.Drawing.Size(92, 17);
      checkBoxAxes2dZAutoDP.TabIndex = 3;
      checkBoxAxes2dZAutoDP.Text = "Auto decimals";
      checkBoxAxes2dZAutoDP.UseVisualStyleBackColor = true;
      checkBoxAxes2dZAutoDP.CheckedChanged += new System.EventHandler(axes2dAutoOption_CheckedChanged);
      numericUpDownAxes2dZDP.Location = new System.Drawing.Point(104, 66);
      numericUpDownAxes2dZDP.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
      numericUpDownAxes2dZDP.Name = "numericUpDownAxes2dZDP";
      numericUpDownAxes2dZDP.Size = new System.Drawing.Size(64, 20);
      numericUpDownAxes2dZDP.TabIndex = 4;
      numericUpDownAxes2dZDP.Value = new decimal(new int[] { 1, 0, 0, 0 });
      checkBoxAxes2dZLabelsVisible.AutoSize = true;
      checkBoxAxes2dZLabelsVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes2dZLabelsVisible.Name = "checkBoxAxes2dZLabelsVisible";
      checkBoxAxes2dZLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes2dZLabelsVisible.TabIndex = 0;
      checkBoxAxes2dZLabelsVisible.Text = "Visible";
      checkBoxAxes2dZLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxAxes2dZLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxAxes2dZLabelsVisible_CheckedChanged);
      groupBoxAxes2dYLabels.Controls.Add(textBoxAxes2dYSpacing);
      groupBoxAxes2dYLabels.Controls.Add(checkBoxAxes2dYAutoSpacing);
      groupBoxAxes2dYLabels.Controls.Add(checkBoxAxes2dYAutoDP);
      groupBoxAxes2dYLabels.Controls.Add(numericUpDownAxes2dYDP);
      groupBoxAxes2dYLabels.Controls.Add(checkBoxAxes2dYLabelsVisible);
      groupBoxAxes2dYLabels.Location = new System.Drawing.Point(7, 146);
      groupBoxAxes2dYLabels.Name = "groupBox21";
      groupBoxAxes2dYLabels.Size = new System.Drawing.Size(180, 97);
      groupBoxAxes2dYLabels.TabIndex = 2;
      groupBoxAxes2dYLabels.TabStop = false;
      groupBoxAxes2dYLabels.Text = "Y Labels";
      textBoxAxes2dYSpacing.Location = new System.Drawing.Point(104, 37);
      textBoxAxes2dYSpacing.Name = "textBoxAxes2dYSpacing";
      textBoxAxes2dYSpacing.Size = new System.Drawing.Size(63, 20);
      textBoxAxes2dYSpacing.TabIndex = 2;
      checkBoxAxes2dYAutoSpacing.AutoSize = true;
      checkBoxAxes2dYAutoSpacing.Location = new System.Drawing.Point(9, 42);
      checkBoxAxes2dYAutoSpacing.Name = "checkBoxAxes2dYAutoSpacing";
      checkBoxAxes2dYAutoSpacing.Size = new System.Drawing.Size(88, 17);
      checkBoxAxes2dYAutoSpacing.TabIndex = 1;
      checkBoxAxes2dYAutoSpacing.Text = "Auto spacing";
      checkBoxAxes2dYAutoSpacing.UseVisualStyleBackColor = true;
      checkBoxAxes2dYAutoSpacing.CheckedChanged += new System.EventHandler(axes2dAutoOption_CheckedChanged);
      checkBoxAxes2dYAutoDP.AutoSize = true;
      checkBoxAxes2dYAutoDP.Location = new System.Drawing.Point(9, 65);
      checkBoxAxes2dYAutoDP.Name = "checkBoxAxes2dYAutoDP";
      checkBoxAxes2dYAutoDP.Size = new System.Drawing.Size(92, 17);
      checkBoxAxes2dYAutoDP.TabIndex = 3;
      checkBoxAxes2dYAutoDP.Text = "Auto decimals";
      checkBoxAxes2dYAutoDP.UseVisualStyleBackColor = true;
      checkBoxAxes2dYAutoDP.CheckedChanged += new System.EventHandler(axes2dAutoOption_CheckedChanged);
      numericUpDownAxes2dYDP.Location = new System.Drawing.Point(104, 64);
      numericUpDownAxes2dYDP.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
      numericUpDownAxes2dYDP.Name = "numericUpDownAxes2dYDP";
      numericUpDownAxes2dYDP.Size = new System.Drawing.Size(64, 20);
      numericUpDownAxes2dYDP.TabIndex = 4;
      numericUpDownAxes2dYDP.Value = new decimal(new int[] { 1, 0, 0, 0 });
      checkBoxAxes2dYLabelsVisible.AutoSize = true;
      checkBoxAxes2dYLabelsVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes2dYLabelsVisible.Name = "checkBoxAxes2dYLabelsVisible";
      checkBoxAxes2dYLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes2dYLabelsVisible.TabIndex = 0;
      checkBoxAxes2dYLabelsVisible.Text = "Visible";
      checkBoxAxes2dYLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxAxes2dYLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxAxes2dYLabelsVisible_CheckedChanged);
      groupBoxAxes2dXLabels.Controls.Add(textBoxAxes2dXSpacing);
      groupBoxAxes2dXLabels.Controls.Add(checkBoxAxes2dXAutoSpacing);
      groupBoxAxes2dXLabels.Controls.Add(checkBoxAxes2dXAutoDP);
      groupBoxAxes2dXLabels.Controls.Add(numericUpDownAxes2dXDP);
      groupBoxAxes2dXLabels.Controls.Add(checkBoxAxes2dXLabelsVisible);
      groupBoxAxes2dXLabels.Location = new System.Drawing.Point(7, 43);
      groupBoxAxes2dXLabels.Name = "groupBox22";
      groupBoxAxes2dXLabels.Size = new System.Drawing.Size(180, 97);
      groupBoxAxes2dXLabels.TabIndex = 1;
      groupBoxAxes2dXLabels.TabStop = false;
      groupBoxAxes2dXLabels.Text = "X Labels";
      textBoxAxes2dXSpacing.Location = new System.Drawing.Point(104, 42);
      textBoxAxes2dXSpacing.Name = "textBoxAxes2dXSpacing";
      textBoxAxes2dXSpacing.Size = new System.Drawing.Size(63, 20);
      textBoxAxes2dXSpacing.TabIndex = 2;
      checkBoxAxes2dXAutoSpacing.AutoSize = true;
      checkBoxAxes2dXAutoSpacing.Location = new System.Drawing.Point(9, 42);
      checkBoxAxes2dXAutoSpacing.Name = "checkBoxAxes2dXAutoSpacing";
      checkBoxAxes2dXAutoSpacing.Size = new System.Drawing.Size(88, 17);
      checkBoxAxes2dXAutoSpacing.TabIndex = 1;
      checkBoxAxes2dXAutoSpacing.Text = "Auto spacing";
      checkBoxAxes2dXAutoSpacing.UseVisualStyleBackColor = true;
      checkBoxAxes2dXAutoSpacing.CheckedChanged += new System.EventHandler(axes2dAutoOption_CheckedChanged);
      checkBoxAxes2dXAutoDP.AutoSize = true;
      checkBoxAxes2dXAutoDP.Location = new System.Drawing.Point(9, 69);
      checkBoxAxes2dXAutoDP.Name = "checkBoxAxes2dXAutoDP";
      checkBoxAxes2dXAutoDP.Size = new System.Drawing.Size(92, 17);
      checkBoxAxes2dXAutoDP.TabIndex = 3;
      checkBoxAxes2dXAutoDP.Text = "Auto decimals";
      checkBoxAxes2dXAutoDP.UseVisualStyleBackColor = true;
      checkBoxAxes2dXAutoDP.CheckedChanged += new System.EventHandler(axes2dAutoOption_CheckedChanged);
      numericUpDownAxes2dXDP.Location = new System.Drawing.Point(104, 68);
      numericUpDownAxes2dXDP.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
      numericUpDownAxes2dXDP.Name = "numericUpDownAxes2dXDP";
      numericUpDownAxes2dXDP.Size = new System.Drawing.Size(64, 20);
      numericUpDownAxes2dXDP.TabIndex = 4;
      numericUpDownAxes2dXDP.Value = new decimal(new int[] { 1, 0, 0, 0 });
      checkBoxAxes2dXLabelsVisible.AutoSize = true;
      checkBoxAxes2dXLabelsVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes2dXLabelsVisible.Name = "checkBoxAxes2dXLabelsVisible";
      checkBoxAxes2dXLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes2dXLabelsVisible.TabIndex = 0;
      checkBoxAxes2dXLabelsVisible.Text = "Visible";
      checkBoxAxes2dXLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxAxes2dXLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxAxes2dXLabelsVisible_CheckedChanged);
      buttonAxes2dFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      buttonAxes2dFont.Location = new System.Drawing.Point(111, 15);
      buttonAxes2dFont.Name = "buttonAxes2dFont";
      buttonAxes2dFont.Size = new System.Drawing.Size(67, 23);
      buttonAxes2dFont.TabIndex = 0;
      buttonAxes2dFont.Text = "Font...";
      buttonAxes2dFont.UseVisualStyleBackColor = true;
      buttonAxes2dFont.Click += new System.EventHandler(buttonAxes2dFont_Click);
      checkBoxAxes2dVisible.AutoSize = true;
      checkBoxAxes2dVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes2dVisible.Name = "checkBoxAxes2dVisible";
      checkBoxAxes2dVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes2dVisible.TabIndex = 0;
      checkBoxAxes2dVisible.Text = "Visible";
      checkBoxAxes2dVisible.UseVisualStyleBackColor = true;
      checkBoxAxes2dVisible.CheckedChanged += new System.EventHandler(checkBoxAxes2dVisible_CheckedChanged);
      buttonAxes2dLineColor.Location = new System.Drawing.Point(81, 34);
      buttonAxes2dLineColor.Name = "buttonAxes2dLineColor";
      buttonAxes2dLineColor.Size = new System.Drawing.Size(66, 23);
      buttonAxes2dLineColor.TabIndex = 2;
      buttonAxes2dLineColor.UseVisualStyleBackColor = true;
      buttonAxes2dLineColor.Click += new System.EventHandler(buttonAxes2dLineColor_Click);
      labelAxes2dLineColor.AutoSize = true;
      labelAxes2dLineColor.Location = new System.Drawing.Point(6, 39);
      labelAxes2dLineColor.Name = "label7";
      labelAxes2dLineColor.Size = new System.Drawing.Size(60, 13);
      labelAxes2dLineColor.TabIndex = 1;
      labelAxes2dLineColor.Text = "Line Color :";
      Axes3dTab.Controls.Add(groupBoxAxes3d);
      Axes3dTab.ImageIndex = 1;
      Axes3dTab.Location = new System.Drawing.Point(4, 23);
      Axes3dTab.Name = "tabPageAxes3d";
      Axes3dTab.Size = new System.Drawing.Size(373, 396);
      Axes3dTab.TabIndex = 1;
      Axes3dTab.Text = "Axes 3d";
      Axes3dTab.UseVisualStyleBackColor = true;
      groupBoxAxes3d.Controls.Add(groupBoxYZAxes);
      groupBoxAxes3d.Controls.Add(groupBoxXZAxes);
      groupBoxAxes3d.Controls.Add(groupBoxXYAxes);
      groupBoxAxes3d.Controls.Add(groupBoxAxes3dLabels);
      groupBoxAxes3d.Controls.Add(checkBoxAxes3dVisible);
      groupBoxAxes3d.Controls.Add(buttonAxes3dLineColor);
      groupBoxAxes3d.Controls.Add(labelAxes3dLineColor);
      groupBoxAxes3d.Location = new System.Drawing.Point(3, 3);
      groupBoxAxes3d.Name = "groupBox4";
      groupBoxAxes3d.Size = new System.Drawing.Size(364, 383);
      groupBoxAxes3d.TabIndex = 0;
      groupBoxAxes3d.TabStop = false;
      groupBoxAxes3d.Text = "Axes 3d";
      groupBoxYZAxes.Controls.Add(checkBoxAxes3dYZLeft);
      groupBoxYZAxes.Controls.Add(checkBoxAxes3dYZRight);
      groupBoxYZAxes.Controls.Add(checkBoxAxes3dYZMiddle);
      groupBoxYZAxes.Location = new System.Drawing.Point(6, 268);
      groupBoxYZAxes.Name = "groupBox5";
      groupBoxYZAxes.Size = new System.Drawing.Size(152, 97);
      groupBoxYZAxes.TabIndex = 5;
      groupBoxYZAxes.TabStop = false;
      groupBoxYZAxes.Text = "YZ Axes";
      checkBoxAxes3dYZLeft.AutoSize = true;
      checkBoxAxes3dYZLeft.Location = new System.Drawing.Point(6, 19);
      checkBoxAxes3dYZLeft.Name = "checkBoxAxes3dYZLeft";
      checkBoxAxes3dYZLeft.Size = new System.Drawing.Size(44, 17);
      checkBoxAxes3dYZLeft.TabIndex = 0;
      checkBoxAxes3dYZLeft.Text = "Left";
      checkBoxAxes3dYZLeft.UseVisualStyleBackColor = true;
      checkBoxAxes3dYZRight.AutoSize = true;
      checkBoxAxes3dYZRight.Location = new System.Drawing.Point(5, 65);
      checkBoxAxes3dYZRight.Name = "checkBoxAxes3dYZRight";
      checkBoxAxes3dYZRight.Size = new System.Drawing.Size(51, 17);
      checkBoxAxes3dYZRight.TabIndex = 2;
      checkBoxAxes3dYZRight.Text = "Right";
      checkBoxAxes3dYZRight.UseVisualStyleBackColor = true;
      checkBoxAxes3dYZMiddle.AutoSize = true;
      checkBoxAxes3dYZMiddle.Location = new System.Drawing.Point(6, 42);
      checkBoxAxes3dYZMiddle.Name = "checkBoxAxes3dYZMiddle";
      checkBoxAxes3dYZMiddle.Size = new System.Drawing.Size(57, 17);
      checkBoxAxes3dYZMiddle.TabIndex = 1;
      checkBoxAxes3dYZMiddle.Text = "Middle";
      checkBoxAxes3dYZMiddle.UseVisualStyleBackColor = true;
      groupBoxXZAxes.Controls.Add(checkBoxAxes3dXZFront);
      groupBoxXZAxes.Controls.Add(checkBoxAxes3dXZBack);
      groupBoxXZAxes.Controls.Add(checkBoxAxes3dXZMiddle);
      groupBoxXZAxes.Location = new System.Drawing.Point(6, 165);
      groupBoxXZAxes.Name = "groupBox3";
      groupBoxXZAxes.Size = new System.Drawing.Size(152, 97);
      groupBoxXZAxes.TabIndex = 4;
      groupBoxXZAxes.TabStop = false;
      groupBoxXZAxes.Text = "XZ Axes";
      checkBoxAxes3dXZFront.AutoSize = true;
      checkBoxAxes3dXZFront.Location = new System.Drawing.Point(6, 19);
      checkBoxAxes3dXZFront.Name = "checkBoxAxes3dXZFront";
      checkBoxAxes3dXZFront.Size = new System.Drawing.Size(50, 17);
      checkBoxAxes3dXZFront.TabIndex = 0;
      checkBoxAxes3dXZFront.Text = "Front";
      checkBoxAxes3dXZFront.UseVisualStyleBackColor = true;
      checkBoxAxes3dXZBack.AutoSize = true;
      checkBoxAxes3dXZBack.Location = new System.Drawing.Point(7, 65);
      checkBoxAxes3dXZBack.Name = "checkBoxAxes3dXZBack";
      checkBoxAxes3dXZBack.Size = new System.Drawing.Size(51, 17);
      checkBoxAxes3dXZBack.TabIndex = 2;
      checkBoxAxes3dXZBack.Text = "Back";
      checkBoxAxes3dXZBack.UseVisualStyleBackColor = true;
      checkBoxAxes3dXZMiddle.AutoSize = true;
      checkBoxAxes3dXZMiddle.Location = new System.Drawing.Point(6, 42);
      checkBoxAxes3dXZMiddle.Name = "checkBoxAxes3dXZMiddle";
      checkBoxAxes3dXZMiddle.Size = new System.Drawing.Size(57, 17);
      checkBoxAxes3dXZMiddle.TabIndex = 1;
      checkBoxAxes3dXZMiddle.Text = "Middle";
      checkBoxAxes3dXZMiddle.UseVisualStyleBackColor = true;
      groupBoxXYAxes.Controls.Add(checkBoxAxes3dXYBottom);
      groupBoxXYAxes.Controls.Add(checkBoxAxes3dXYTop);
      groupBoxXYAxes.Controls.Add(checkBoxAxes3dXYMiddle);
      groupBoxXYAxes.Location = new System.Drawing.Point(6, 63);
      groupBoxXYAxes.Name = "groupBox7";
      groupBoxXYAxes.Size = new System.Drawing.Size(152, 96);
      groupBoxXYAxes.TabIndex = 3;
      groupBoxXYAxes.TabStop = false;
      groupBoxXYAxes.Text = "XY Axes";
      checkBoxAxes3dXYBottom.AutoSize = true;
      checkBoxAxes3dXYBottom.Location = new System.Drawing.Point(6, 19);
      checkBoxAxes3dXYBottom.Name = "checkBoxAxes3dXYBottom";
      checkBoxAxes3dXYBottom.Size = new System.Drawing.Size(59, 17);
      checkBoxAxes3dXYBottom.TabIndex = 0;
      checkBoxAxes3dXYBottom.Text = "Bottom";
      checkBoxAxes3dXYBottom.UseVisualStyleBackColor = true;
      checkBoxAxes3dXYTop.AutoSize = true;
      checkBoxAxes3dXYTop.Location = new System.Drawing.Point(7, 65);
      checkBoxAxes3dXYTop.Name = "checkBoxAxes3dXYTop";
      checkBoxAxes3dXYTop.Size = new System.Drawing.Size(45, 17);
      checkBoxAxes3dXYTop.TabIndex = 2;
      checkBoxAxes3dXYTop.Text = "Top";
      checkBoxAxes3dXYTop.UseVisualStyleBackColor = true;
      checkBoxAxes3dXYMiddle.AutoSize = true;
      checkBoxAxes3dXYMiddle.Location = new System.Drawing.Point(6, 42);
      checkBoxAxes3dXYMiddle.Name = "checkBoxAxes3dXYMiddle";
      checkBoxAxes3dXYMiddle.Size = new System.Drawing.Size(57, 17);
      checkBoxAxes3dXYMiddle.TabIndex = 1;
      checkBoxAxes3dXYMiddle.Text = "Middle";
      checkBoxAxes3dXYMiddle.UseVisualStyleBackColor = true;
      groupBoxAxes3dLabels.Controls.Add(groupBoxAxes3dZLabels);
      groupBoxAxes3dLabels.Controls.Add(groupBoxAxes3dYLabels);
      groupBoxAxes3dLabels.Controls.Add(groupBoxAxes3dXLabels);
      groupBoxAxes3dLabels.Controls.Add(buttonAxes3dFont);
      groupBoxAxes3dLabels.Location = new System.Drawing.Point(165, 19);
      groupBoxAxes3dLabels.Name = "groupBox6";
      groupBoxAxes3dLabels.Size = new System.Drawing.Size(193, 353);
      groupBoxAxes3dLabels.TabIndex = 6;
      groupBoxAxes3dLabels.TabStop = false;
      groupBoxAxes3dLabels.Text = "Labels";
      groupBoxAxes3dZLabels.Controls.Add(textBoxAxes3dZSpacing);
      groupBoxAxes3dZLabels.Controls.Add(checkBoxAxes3dZAutoSpacing);
      groupBoxAxes3dZLabels.Controls.Add(checkBoxAxes3dZAutoDP);
      groupBoxAxes3dZLabels.Controls.Add(numericUpDownAxes3dZDP);
      groupBoxAxes3dZLabels.Controls.Add(checkBoxAxes3dZLabelsVisible);
      groupBoxAxes3dZLabels.Location = new System.Drawing.Point(7, 249);
      groupBoxAxes3dZLabels.Name = "groupBox16";
      groupBoxAxes3dZLabels.Size = new System.Drawing.Size(180, 97);
      groupBoxAxes3dZLabels.TabIndex = 3;
      groupBoxAxes3dZLabels.TabStop = false;
      groupBoxAxes3dZLabels.Text = "Z Labels";
      textBoxAxes3dZSpacing.Location = new System.Drawing.Point(104, 40);
      textBoxAxes3dZSpacing.Name = "textBoxAxes3dZSpacing";
      textBoxAxes3dZSpacing.Size = new System.Drawing.Size(63, 20);
      textBoxAxes3dZSpacing.TabIndex = 2;
      checkBoxAxes3dZAutoSpacing.AutoSize = true;
      checkBoxAxes3dZAutoSpacing.Location = new System.Drawing.Point(9, 42);
      checkBoxAxes3dZAutoSpacing.Name = "checkBoxAxes3dZAutoSpacing";
      checkBoxAxes3dZAutoSpacing.Size = new System.Drawing.Size(88, 17);
      checkBoxAxes3dZAutoSpacing.TabIndex = 1;
      checkBoxAxes3dZAutoSpacing.Text = "Auto spacing";
      checkBoxAxes3dZAutoSpacing.UseVisualStyleBackColor = true;
      checkBoxAxes3dZAutoSpacing.CheckedChanged += new System.EventHandler(checkBoxAxes3dZAutoSpacing_CheckedChanged);
      checkBoxAxes3dZAutoDP.AutoSize = true;
      checkBoxAxes3dZAutoDP.Location = new System.Drawing.Point(9, 67);
      checkBoxAxes3dZAutoDP.Name = "checkBoxAxes3dZAutoDP";
      checkBoxAxes3dZAutoDP.Size = new System.Drawing.Size(92, 17);
      checkBoxAxes3dZAutoDP.TabIndex = 3;
      checkBoxAxes3dZAutoDP.Text = "Auto decimals";
      checkBoxAxes3dZAutoDP.UseVisualStyleBackColor = true;
      checkBoxAxes3dZAutoDP.CheckedChanged += new System.EventHandler(checkBoxAxes3dZAutoDP_CheckedChanged);
      numericUpDownAxes3dZDP.Location = new System.Drawing.Point(104, 66);
      numericUpDownAxes3dZDP.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
      numericUpDownAxes3dZDP.Name = "numericUpDownAxes3dZDP";
      numericUpDownAxes3dZDP.Size = new System.Drawing.Size(64, 20);
      numericUpDownAxes3dZDP.TabIndex = 4;
      numericUpDownAxes3dZDP.Value = new decimal(new int[] { 1, 0, 0, 0 });
      checkBoxAxes3dZLabelsVisible.AutoSize = true;
      checkBoxAxes3dZLabelsVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes3dZLabelsVisible.Name = "checkBoxAxes3dZLabelsVisible";
      checkBoxAxes3dZLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes3dZLabelsVisible.TabIndex = 0;
      checkBoxAxes3dZLabelsVisible.Text = "Visible";
      checkBoxAxes3dZLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxAxes3dZLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxAxes3dZLabelsVisible_CheckedChanged);
      groupBoxAxes3dYLabels.Controls.Add(textBoxAxes3dYSpacing);
      groupBoxAxes3dYLabels.Controls.Add(checkBoxAxes3dYAutoSpacing);
      groupBoxAxes3dYLabels.Controls.Add(checkBoxAxes3dYAutoDP);
      groupBoxAxes3dYLabels.Controls.Add(numericUpDownAxes3dYDP);
      groupBoxAxes3dYLabels.Controls.Add(checkBoxAxes3dYLabelsVisible);
      groupBoxAxes3dYLabels.Location = new System.Drawing.Point(7, 146);
      groupBoxAxes3dYLabels.Name = "groupBox15";
      groupBoxAxes3dYLabels.Size = new System.Drawing.Size(180, 97);
      groupBoxAxes3dYLabels.TabIndex = 2;
      groupBoxAxes3dYLabels.TabStop = false;
      groupBoxAxes3dYLabels.Text = "Y Labels";
      textBoxAxes3dYSpacing.Location = new System.Drawing.Point(104, 37);
      textBoxAxes3dYSpacing.Name = "textBoxAxes3dYSpacing";
      textBoxAxes3dYSpacing.Size = new System.Drawing.Size(63, 20);
      textBoxAxes3dYSpacing.TabIndex = 2;
      checkBoxAxes3dYAutoSpacing.AutoSize = true;
      checkBoxAxes3dYAutoSpacing.Location = new System.Drawing.Point(9, 42);
      checkBoxAxes3dYAutoSpacing.Name = "checkBoxAxes3dYAutoSpacing";
      checkBoxAxes3dYAutoSpacing.Size = new System.Drawing.Size(88, 17);
      checkBoxAxes3dYAutoSpacing.TabIndex = 1;
      checkBoxAxes3dYAutoSpacing.Text = "Auto spacing";
      checkBoxAxes3dYAutoSpacing.UseVisualStyleBackColor = true;
      checkBoxAxes3dYAutoSpacing.CheckedChanged += new System.EventHandler(checkBoxAxes3dYAutoSpacing_CheckedChanged);
      checkBoxAxes3dYAutoDP.AutoSize = true;
      checkBoxAxes3dYAutoDP.Location = new System.Drawing.Point(9, 65);
      checkBoxAxes3dYAutoDP.Name = "checkBoxAxes3dYAutoDP";
      checkBoxAxes3dYAutoDP.Size = new System.Drawing.Size(92, 17);
      checkBoxAxes3dYAutoDP.TabIndex = 3;
      checkBoxAxes3dYAutoDP.Text = "Auto decimals";
      checkBoxAxes3dYAutoDP.UseVisualStyleBackColor = true;
      checkBoxAxes3dYAutoDP.CheckedChanged += new System.EventHandler(checkBoxAxes3dYAutoDP_CheckedChanged);
      numericUpDownAxes3dYDP.Location = new System.Drawing.Point(104, 64);
      numericUpDownAxes3dYDP.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
      numericUpDownAxes3dYDP.Name = "numericUpDownAxes3dYDP";
      numericUpDownAxes3dYDP.Size = new System.Drawing.Size(64, 20);
      numericUpDownAxes3dYDP.TabIndex = 4;
      numericUpDownAxes3dYDP.Value = new decimal(new int[] { 1, 0, 0, 0 });
      checkBoxAxes3dYLabelsVisible.AutoSize = true;
      checkBoxAxes3dYLabelsVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes3dYLabelsVisible.Name = "checkBoxAxes3dYLabelsVisible";
      checkBoxAxes3dYLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes3dYLabelsVisible.TabIndex = 0;
      checkBoxAxes3dYLabelsVisible.Text = "Visible";
      checkBoxAxes3dYLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxAxes3dYLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxAxes3dYLabelsVisible_CheckedChanged);
      groupBoxAxes3dXLabels.Controls.Add(textBoxAxes3dXSpacing);
      groupBoxAxes3dXLabels.Controls.Add(checkBoxAxes3dXAutoSpacing);
      groupBoxAxes3dXLabels.Controls.Add(checkBoxAxes3dXAutoDP);
      groupBoxAxes3dXLabels.Controls.Add(numericUpDownAxes3dXDP);
      groupBoxAxes3dXLabels.Controls.Add(checkBoxAxes3dXLabelsVisible);
      groupBoxAxes3dXLabels.Location = new System.Drawing.Point(7, 43);
      groupBoxAxes3dXLabels.Name = "groupBox14";
      groupBoxAxes3dXLabels.Size = new System.Drawing.Size(180, 97);
      groupBoxAxes3dXLabels.TabIndex = 1;
      groupBoxAxes3dXLabels.TabStop = false;
      groupBoxAxes3dXLabels.Text = "X Labels";
      textBoxAxes3dXSpacing.Location = new System.Drawing.Point(104, 42);
      textBoxAxes3dXSpacing.Name = "textBoxAxes3dXSpacing";
      textBoxAxes3dXSpacing.Size = new System.Drawing.Size(63, 20);
      textBoxAxes3dXSpacing.TabIndex = 2;
      checkBoxAxes3dXAutoSpacing.AutoSize = true;
      checkBoxAxes3dXAutoSpacing.Location = new System.Drawing.Point(9, 42);
      checkBoxAxes3dXAutoSpacing.Name = "checkBoxAxes3dXAutoSpacing";
      checkBoxAxes3dXAutoSpacing.Size = new System.Drawing.Size(88, 17);
      checkBoxAxes3dXAutoSpacing.TabIndex = 1;
      checkBoxAxes3dXAutoSpacing.Text = "Auto spacing";
      checkBoxAxes3dXAutoSpacing.UseVisualStyleBackColor = true;
      checkBoxAxes3dXAutoSpacing.CheckedChanged += new System.EventHandler(checkBoxAxes3dXAutoSpacing_CheckedChanged);
      checkBoxAxes3dXAutoDP.AutoSize = true;
      checkBoxAxes3dXAutoDP.Location = new System.Drawing.Point(9, 69);
      checkBoxAxes3dXAutoDP.Name = "checkBoxAxes3dXAutoDP";
      checkBoxAxes3dXAutoDP.Size = new System.Drawing.Size(92, 17);
      checkBoxAxes3dXAutoDP.TabIndex = 3;
      checkBoxAxes3dXAutoDP.Text = "Auto decimals";
      checkBoxAxes3dXAutoDP.UseVisualStyleBackColor = true;
      checkBoxAxes3dXAutoDP.CheckedChanged += new System.EventHandler(checkBoxAxes3dXAutoDP_CheckedChanged);
      numericUpDownAxes3dXDP.Location = new System.Drawing.Point(104, 68);
      numericUpDownAxes3dXDP.Maximum = new decimal(new int[] { 6, 0, 0, 0 });
      numericUpDownAxes3dXDP.Name = "numericUpDownAxes3dXDP";
      numericUpDownAxes3dXDP.Size = new System.Drawing.Size(64, 20);
      numericUpDownAxes3dXDP.TabIndex = 4;
      numericUpDownAxes3dXDP.Value = new decimal(new int[] { 1, 0, 0, 0 });
      checkBoxAxes3dXLabelsVisible.AutoSize = true;
      checkBoxAxes3dXLabelsVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes3dXLabelsVisible.Name = "checkBoxAxes3dXLabelsVisible";
      checkBoxAxes3dXLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes3dXLabelsVisible.TabIndex = 0;
      checkBoxAxes3dXLabelsVisible.Text = "Visible";
      checkBoxAxes3dXLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxAxes3dXLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxAxes3dXLabelsVisible_CheckedChanged);
      buttonAxes3dFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      buttonAxes3dFont.Location = new System.Drawing.Point(111, 15);
      buttonAxes3dFont.Name = "buttonAxes3dFont";
      buttonAxes3dFont.Size = new System.Drawing.Size(67, 23);
      buttonAxes3dFont.TabIndex = 0;
      buttonAxes3dFont.Text = "Font...";
      buttonAxes3dFont.UseVisualStyleBackColor = true;
      buttonAxes3dFont.Click += new System.EventHandler(buttonAxes3dFont_Click);
      checkBoxAxes3dVisible.AutoSize = true;
      checkBoxAxes3dVisible.Location = new System.Drawing.Point(9, 19);
      checkBoxAxes3dVisible.Name = "checkBoxAxes3dVisible";
      checkBoxAxes3dVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxAxes3dVisible.TabIndex = 0;
      checkBoxAxes3dVisible.Text = "Visible";
      checkBoxAxes3dVisible.UseVisualStyleBackColor = true;
      checkBoxAxes3dVisible.CheckedChanged += new System.EventHandler(checkBoxAxes3dVisible_CheckedChanged);
      buttonAxes3dLineColor.Location = new System.Drawing.Point(81, 34);
      buttonAxes3dLineColor.Name = "buttonAxes3dLineColor";
      buttonAxes3dLineColor.Size = new System.Drawing.Size(66, 23);
      buttonAxes3dLineColor.TabIndex = 2;
      buttonAxes3dLineColor.UseVisualStyleBackColor = true;
      buttonAxes3dLineColor.Click += new System.EventHandler(buttonAxes3dLineColor_Click);
      labelAxes3dLineColor.AutoSize = true;
      labelAxes3dLineColor.Location = new System.Drawing.Point(6, 39);
      labelAxes3dLineColor.Name = "label8";
      labelAxes3dLineColor.Size = new System.Drawing.Size(60, 13);
      labelAxes3dLineColor.TabIndex = 1;
      labelAxes3dLineColor.Text = "Line Color :";
      CameraTab.Controls.Add(groupBoxCameraSettings);
      CameraTab.ImageIndex = 2;
      CameraTab.Location = new System.Drawing.Point(4, 23);
      CameraTab.Name = "tabPageCamera";
      CameraTab.Size = new System.Drawing.Size(373, 396);
      CameraTab.TabIndex = 2;
      CameraTab.Text = "Camera";
      CameraTab.UseVisualStyleBackColor = true;
      groupBoxCameraSettings.Controls.Add(numericUpDownCameraFOV);
      groupBoxCameraSettings.Controls.Add(labelCameraFOV);
      groupBoxCameraSettings.Controls.Add(numericUpDownCameraFarPlane);
      groupBoxCameraSettings.Controls.Add(labelCameraFarPlane);
      groupBoxCameraSettings.Controls.Add(numericUpDownCameraNearPlane);
      groupBoxCameraSettings.Controls.Add(labelCameraNearPlane);
      groupBoxCameraSettings.Controls.Add(buttonCameraSetDefaults);
      groupBoxCameraSettings.Location = new System.Drawing.Point(3, 3);
      groupBoxCameraSettings.Name = "groupBox11";
      groupBoxCameraSettings.Size = new System.Drawing.Size(164, 149);
      groupBoxCameraSettings.TabIndex = 0;
      groupBoxCameraSettings.TabStop = false;
      groupBoxCameraSettings.Text = "Camera Settings";
      numericUpDownCameraFOV.Location = new System.Drawing.Point(83, 71);
      numericUpDownCameraFOV.Maximum = new decimal(new int[] { 120, 0, 0, 0 });
      numericUpDownCameraFOV.Minimum = new decimal(new int[] { 10, 0, 0, 0 });
      numericUpDownCameraFOV.Name = "numericUpDownCameraFOV";
      numericUpDownCameraFOV.Size = new System.Drawing.Size(75, 20);
      numericUpDownCameraFOV.TabIndex = 7;
      numericUpDownCameraFOV.Value = new decimal(new int[] { 45, 0, 0, 0 });
      labelCameraFOV.AutoSize = true;
      labelCameraFOV.Location = new System.Drawing.Point(14, 73);
      labelCameraFOV.Name = "label13";
      labelCameraFOV.Size = new System.Drawing.Size(63, 13);
      labelCameraFOV.TabIndex = 6;
      labelCameraFOV.Text = "FOV angle :";
      numericUpDownCameraFarPlane.Location = new System.Drawing.Point(83, 45);
      numericUpDownCameraFarPlane.Maximum = new decimal(new int[] { 1000000, 0, 0, 0 });
      numericUpDownCameraFarPlane.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      numericUpDownCameraFarPlane.Name = "numericUpDownCameraFarPlane";
      numericUpDownCameraFarPlane.Size = new System.Drawing.Size(75, 20);
      numericUpDownCameraFarPlane.TabIndex = 5;
      numericUpDownCameraFarPlane.Value = new decimal(new int[] { 100000, 0, 0, 0 });
      labelCameraFarPlane.AutoSize = true;
      labelCameraFarPlane.Location = new System.Drawing.Point(14, 47);
      labelCameraFarPlane.Name = "label12";
      labelCameraFarPlane.Size = new System.Drawing.Size(57, 13);
      labelCameraFarPlane.TabIndex = 4;
      labelCameraFarPlane.Text = "Far plane :";
      numericUpDownCameraNearPlane.DecimalPlaces = 2;
      numericUpDownCameraNearPlane.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
      numericUpDownCameraNearPlane.Location = new System.Drawing.Point(83, 19);
      numericUpDownCameraNearPlane.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
      numericUpDownCameraNearPlane.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
      numericUpDownCameraNearPlane.Name = "numericUpDownCameraNearPlane";
      numericUpDownCameraNearPlane.Size = new System.Drawing.Size(75, 20);
      numericUpDownCameraNearPlane.TabIndex = 3;
      numericUpDownCameraNearPlane.Value = new decimal(new int[] { 100, 0, 0, 131072 });
      labelCameraNearPlane.AutoSize = true;
      labelCameraNearPlane.Location = new System.Drawing.Point(14, 21);
      labelCameraNearPlane.Name = "label11";
      labelCameraNearPlane.Size = new System.Drawing.Size(65, 13);
      labelCameraNearPlane.TabIndex = 2;
      labelCameraNearPlane.Text = "Near plane :";
      buttonCameraSetDefaults.Location = new System.Drawing.Point(83, 112);
      buttonCameraSetDefaults.Name = "buttonCameraSetDefaults";
      buttonCameraSetDefaults.Size = new System.Drawing.Size(75, 23);
      buttonCameraSetDefaults.TabIndex = 8;
      buttonCameraSetDefaults.Text = "Set Defaults";
      buttonCameraSetDefaults.UseVisualStyleBackColor = true;
      buttonCameraSetDefaults.Click += new System.EventHandler(buttonCameraSetDefaults_Click);
      tabPageLookAt.Controls.Add(groupBoxLookAt);
      tabPageLookAt.ImageIndex = 3;
      tabPageLookAt.Location = new System.Drawing.Point(4, 23);
      tabPageLookAt.Name = "tabPageLookAt";
      tabPageLookAt.Size = new System.Drawing.Size(373, 396);
      tabPageLookAt.TabIndex = 3;
      tabPageLookAt.Text = "LookAt";
      tabPageLookAt.UseVisualStyleBackColor = true;
      groupBoxLookAt.Controls.Add(numericUpDownLookAtAxesSize);
      groupBoxLookAt.Controls.Add(numericUpDownLookAtLineSize);
      groupBoxLookAt.Controls.Add(labelLookAtAxesSize);
      groupBoxLookAt.Controls.Add(groupBoxLookAtNames);
      groupBoxLookAt.Controls.Add(labelLookAtLineSize);
      groupBoxLookAt.Controls.Add(groupBoxLookAtLabels);
      groupBoxLookAt.Controls.Add(buttonLookAtLineColor);
      groupBoxLookAt.Controls.Add(labelLookAtLineColor);
      groupBoxLookAt.Controls.Add(checkBoxLookAtVisible);
      groupBoxLookAt.Location = new System.Drawing.Point(3, 3);
      groupBoxLookAt.Name = "groupBox8";
      groupBoxLookAt.Size = new System.Drawing.Size(164, 326);
      groupBoxLookAt.TabIndex = 0;
      groupBoxLookAt.TabStop = false;
      groupBoxLookAt.Text = "Look At - Crosshair";
      numericUpDownLookAtAxesSize.Location = new System.Drawing.Point(85, 100);
      numericUpDownLookAtAxesSize.Minimum = new decimal(new int[] { 1, 0, 0, 0 });
      numericUpDownLookAtAxesSize.Name = "numericUpDownLookAtAxesSize";
      numericUpDownLookAtAxesSize.Size = new System.Drawing.Size(60, 20);
      numericUpDownLookAtAxesSize.TabIndex = 6;
      numericUpDownLookAtAxesSize.Value = new decimal(new int[] { 35, 0, 0, 0 });
      numericUpDownLookAtLineSize.DecimalPlaces = 2;
      numericUpDownLookAtLineSize.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
      numericUpDownLookAtLineSize.Location = new System.Drawing.Point(85, 74);
      numericUpDownLookAtLineSize.Maximum = new decimal(new int[] { 10, 0, 0, 0 });
      numericUpDownLookAtLineSize.Minimum = new decimal(new int[] { 1, 0, 0, 131072 });
      numericUpDownLookAtLineSize.Name = "numericUpDownLookAtLineSize";
      numericUpDownLookAtLineSize.Size = new System.Drawing.Size(60, 20);
      numericUpDownLookAtLineSize.TabIndex = 4;
      numericUpDownLookAtLineSize.Value = new decimal(new int[] { 1, 0, 0, 131072 });
      labelLookAtAxesSize.AutoSize = true;
      labelLookAtAxesSize.Location = new System.Drawing.Point(6, 102);
      labelLookAtAxesSize.Name = "label6";
      labelLookAtAxesSize.Size = new System.Drawing.Size(73, 13);
      labelLookAtAxesSize.TabIndex = 5;
      labelLookAtAxesSize.Text = "Axes Size (%):";
      groupBoxLookAtNames.Controls.Add(textBoxLookAtZName);
      groupBoxLookAtNames.Controls.Add(labelLookAtZName);
      groupBoxLookAtNames.Controls.Add(textBoxLookAtYName);
      groupBoxLookAtNames.Controls.Add(labelLookAtYName);
      groupBoxLookAtNames.Controls.Add(textBoxLookAtXName);
      groupBoxLookAtNames.Controls.Add(labelLookAtXName);
      groupBoxLookAtNames.Controls.Add(checkBoxLookAtNamesVisible);
      groupBoxLookAtNames.Controls.Add(buttonLookAtNameFont);
      groupBoxLookAtNames.Location = new System.Drawing.Point(7, 183);
      groupBoxLookAtNames.Name = "groupBox10";
      groupBoxLookAtNames.Size = new System.Drawing.Size(151, 137);
      groupBoxLookAtNames.TabIndex = 8;
      groupBoxLookAtNames.TabStop = false;
      groupBoxLookAtNames.Text = "Names";
      textBoxLookAtZName.Location = new System.Drawing.Point(46, 106);
      textBoxLookAtZName.Name = "textBoxLookAtZName";
      textBoxLookAtZName.Size = new System.Drawing.Size(93, 20);
      textBoxLookAtZName.TabIndex = 7;
      labelLookAtZName.AutoSize = true;
      labelLookAtZName.Location = new System.Drawing.Point(6, 109);
      labelLookAtZName.Name = "label19";
      labelLookAtZName.Size = new System.Drawing.Size(20, 13);
      labelLookAtZName.TabIndex = 6;
      labelLookAtZName.Text = "Z :";
      textBoxLookAtYName.Location = new System.Drawing.Point(46, 80);
      textBoxLookAtYName.Name = "textBoxLookAtYName";
      textBoxLookAtYName.Size = new System.Drawing.Size(93, 20);
      textBoxLookAtYName.TabIndex = 5;
      labelLookAtYName.AutoSize = true;
      labelLookAtYName.Location = new System.Drawing.Point(6, 83);
      labelLookAtYName.Name = "label18";
      labelLookAtYName.Size = new System.Drawing.Size(20, 13);
      labelLookAtYName.TabIndex = 4;
      labelLookAtYName.Text = "Y :";
      textBoxLookAtXName.Location = new System.Drawing.Point(46, 54);
      textBoxLookAtXName.Name = "textBoxLookAtXName";
      textBoxLookAtXName.Size = new System.Drawing.Size(93, 20);
      textBoxLookAtXName.TabIndex = 3;
      labelLookAtXName.AutoSize = true;
      labelLookAtXName.Location = new System.Drawing.Point(6, 57);
      labelLookAtXName.Name = "label16";
      labelLookAtXName.Size = new System.Drawing.Size(20, 13);
      labelLookAtXName.TabIndex = 2;
      labelLookAtXName.Text = "X :";
      checkBoxLookAtNamesVisible.AutoSize = true;
      checkBoxLookAtNamesVisible.Location = new System.Drawing.Point(6, 23);
      checkBoxLookAtNamesVisible.Name = "checkBoxLookAtNamesVisible";
      checkBoxLookAtNamesVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxLookAtNamesVisible.TabIndex = 0;
      checkBoxLookAtNamesVisible.Text = "Visible";
      checkBoxLookAtNamesVisible.UseVisualStyleBackColor = true;
      checkBoxLookAtNamesVisible.CheckedChanged += new System.EventHandler(checkBoxLookAtNamesVisible_CheckedChanged);
      buttonLookAtNameFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      buttonLookAtNameFont.Location = new System.Drawing.Point(79, 19);
      buttonLookAtNameFont.Name = "buttonLookAtNameFont";
      buttonLookAtNameFont.Size = new System.Drawing.Size(62, 23);
      buttonLookAtNameFont.TabIndex = 1;
      buttonLookAtNameFont.Text = "Font...";
      buttonLookAtNameFont.UseVisualStyleBackColor = true;
      buttonLookAtNameFont.Click += new System.EventHandler(buttonLookAtNameFont_Click);
      labelLookAtLineSize.AutoSize = true;
      labelLookAtLineSize.Location = new System.Drawing.Point(6, 76);
      labelLookAtLineSize.Name = "label10";
      labelLookAtLineSize.Size = new System.Drawing.Size(70, 13);
      labelLookAtLineSize.TabIndex = 3;
      labelLookAtLineSize.Text = "Line Size (%):";
      groupBoxLookAtLabels.Controls.Add(checkBoxLookAtLabelsVisible);
      groupBoxLookAtLabels.Controls.Add(buttonLookAtLabelFont);
      groupBoxLookAtLabels.Location = new System.Drawing.Point(7, 126);
      groupBoxLookAtLabels.Name = "groupBox9";
      groupBoxLookAtLabels.Size = new System.Drawing.Size(151, 51);
      groupBoxLookAtLabels.TabIndex = 7;
      groupBoxLookAtLabels.TabStop = false;
      groupBoxLookAtLabels.Text = "Labels";
      checkBoxLookAtLabelsVisible.AutoSize = true;
      checkBoxLookAtLabelsVisible.Location = new System.Drawing.Point(6, 23);
      checkBoxLookAtLabelsVisible.Name = "checkBoxLookAtLabelsVisible";
      checkBoxLookAtLabelsVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxLookAtLabelsVisible.TabIndex = 0;
      checkBoxLookAtLabelsVisible.Text = "Visible";
      checkBoxLookAtLabelsVisible.UseVisualStyleBackColor = true;
      checkBoxLookAtLabelsVisible.CheckedChanged += new System.EventHandler(checkBoxLookAtLabelsVisible_CheckedChanged);
      buttonLookAtLabelFont.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
      buttonLookAtLabelFont.Location = new System.Drawing.Point(79, 19);
      buttonLookAtLabelFont.Name = "buttonLookAtLabelFont";
      buttonLookAtLabelFont.Size = new System.Drawing.Size(62, 23);
      buttonLookAtLabelFont.TabIndex = 1;
      buttonLookAtLabelFont.Text = "Font...";
      buttonLookAtLabelFont.UseVisualStyleBackColor = true;
      buttonLookAtLabelFont.Click += new System.EventHandler(buttonLookAtLabelFont_Click);
      buttonLookAtLineColor.Location = new System.Drawing.Point(85, 45);
      buttonLookAtLineColor.Name = "buttonLookAtLineColor";
      buttonLookAtLineColor.Size = new System.Drawing.Size(62, 23);
      buttonLookAtLineColor.TabIndex = 2;
      buttonLookAtLineColor.UseVisualStyleBackColor = true;
      buttonLookAtLineColor.Click += new System.EventHandler(buttonLookAtLineColor_Click);
      labelLookAtLineColor.AutoSize = true;
      labelLookAtLineColor.Location = new System.Drawing.Point(6, 50);
      labelLookAtLineColor.Name = "label9";
      labelLookAtLineColor.Size = new System.Drawing.Size(60, 13);
      labelLookAtLineColor.TabIndex = 1;
      labelLookAtLineColor.Text = "Line Color :";
      checkBoxLookAtVisible.AutoSize = true;
      checkBoxLookAtVisible.Location = new System.Drawing.Point(7, 20);
      checkBoxLookAtVisible.Name = "checkBoxLookAtVisible";
      checkBoxLookAtVisible.Size = new System.Drawing.Size(56, 17);
      checkBoxLookAtVisible.TabIndex = 0;
      checkBoxLookAtVisible.Text = "Visible";
      checkBoxLookAtVisible.UseVisualStyleBackColor = true;
      checkBoxLookAtVisible.CheckedChanged += new System.EventHandler(checkBoxLookAtVisible_CheckedChanged);
      for (int i = 0; i < 5; i++) imageList.Images.Add(new System.Drawing.Bitmap(16, 16));
      imageList.TransparentColor = System.Drawing.Color.Transparent;
      imageList.Images.SetKeyName(0, "Light.ico");
      imageList.Images.SetKeyName(1, "AXES.ICO");
      imageList.Images.SetKeyName(2, "Camera.png");
      imageList.Images.SetKeyName(3, "LookAt.ico");
      imageList.Images.SetKeyName(4, "Draw.ico");
      AcceptButton = buttonOK;
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      CancelButton = buttonCancel;
      ClientSize = new System.Drawing.Size(497, 448);
      Controls.Add(MainTabs);
      Controls.Add(buttonCancel);
      Controls.Add(buttonOK);
      FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
      MaximizeBox = false;
      MinimizeBox = false;
      Name = "SettingsDlg";
      Text = "Properties";
      Load += new System.EventHandler(SettingsDialog_Load);
      MainTabs.ResumeLayout(false);
      LightTab.ResumeLayout(false);
      LightTab.PerformLayout();
      groupBoxLightVector.ResumeLayout(false);
      groupBoxLightVector.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)trackBarTilt).EndInit();
      ((System.ComponentModel.ISupportInitialize)trackBarDirection).EndInit();
      groupBoxLightTypes.ResumeLayout(false);
      groupBoxLightTypes.PerformLayout();
      tabPageAxes2d.ResumeLayout(false);
      groupBoxAxes2d.ResumeLayout(false);
      groupBoxAxes2d.PerformLayout();
      groupBoxAxes2dLabels.ResumeLayout(false);
      groupBoxAxes2dZLabels.ResumeLayout(false);
      groupBoxAxes2dZLabels.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes2dZDP).EndInit();
      groupBoxAxes2dYLabels.ResumeLayout(false);
      groupBoxAxes2dYLabels.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes2dYDP).EndInit();
      groupBoxAxes2dXLabels.ResumeLayout(false);
      groupBoxAxes2dXLabels.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes2dXDP).EndInit();
      Axes3dTab.ResumeLayout(false);
      groupBoxAxes3d.ResumeLayout(false);
      groupBoxAxes3d.PerformLayout();
      groupBoxYZAxes.ResumeLayout(false);
      groupBoxYZAxes.PerformLayout();
      groupBoxXZAxes.ResumeLayout(false);
      groupBoxXZAxes.PerformLayout();
      groupBoxXYAxes.ResumeLayout(false);
      groupBoxXYAxes.PerformLayout();
      groupBoxAxes3dLabels.ResumeLayout(false);
      groupBoxAxes3dZLabels.ResumeLayout(false);
      groupBoxAxes3dZLabels.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes3dZDP).EndInit();
      groupBoxAxes3dYLabels.ResumeLayout(false);
      groupBoxAxes3dYLabels.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes3dYDP).EndInit();
      groupBoxAxes3dXLabels.ResumeLayout(false);
      groupBoxAxes3dXLabels.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownAxes3dXDP).EndInit();
      CameraTab.ResumeLayout(false);
      groupBoxCameraSettings.ResumeLayout(false);
      groupBoxCameraSettings.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownCameraFOV).EndInit();
      ((System.ComponentModel.ISupportInitialize)numericUpDownCameraFarPlane).EndInit();
      ((System.ComponentModel.ISupportInitialize)numericUpDownCameraNearPlane).EndInit();
      tabPageLookAt.ResumeLayout(false);
      groupBoxLookAt.ResumeLayout(false);
      groupBoxLookAt.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)numericUpDownLookAtAxesSize).EndInit();
      ((System.ComponentModel.ISupportInitialize)numericUpDownLookAtLineSize).EndInit();
      groupBoxLookAtNames.ResumeLayout(false);
      groupBoxLookAtNames.PerformLayout();
      groupBoxLookAtLabels.ResumeLayout(false);
      groupBoxLookAtLabels.PerformLayout();
      ResumeLayout(false);
   }
   /// <summary>
   /// Copies the graph's state into the controls and staged fields. Each Checked or Value
   /// assignment can raise a handler that calls UpdateEnabledStates while other controls still hold
   /// designer values. The final UpdateEnabledStates call is what leaves the enabled flags
   /// consistent with the fully loaded state.
   /// </summary>
   private void SettingsDialog_Load(object sender, System.EventArgs e) {
      // The button's BackColor stores the background color, so no separate field is needed.
      buttonDrawBackColor.BackColor = graph.BackColor;
      checkBoxLightEnabled.Checked = graph.LightSettings.Enabled;
      buttonLightAmbient.BackColor = graph.LightSettings.Ambient;
      buttonLightDiffuse.BackColor = graph.LightSettings.Diffuse;
      // This raises trackBarDirection_ValueChanged only if the value actually changes.
      trackBarDirection.Value = graph.LightSettings.DirectionDeg;
      trackBarTilt.Value = graph.LightSettings.TiltDeg;
      // This is needed even though the ValueChanged handler also sets this text. The trackbar
      // starts at 0, so a graph direction of 0 raises no event and the box would otherwise stay
      // empty. The same reasoning applies to tilt on the next line.
      textBoxDirection.Text = trackBarDirection.Value.ToString();
      textBoxTilt.Text = trackBarTilt.Value.ToString();
      checkBoxAxes3dVisible.Checked = graph.Axes3dSettings.Visible;
      // Only the reference is stored here. The graph keeps its own font until OK assigns this
      // field back.
      axes3dFont = graph.Axes3dSettings.AxesFont;
      axes3dFontColor = graph.Axes3dSettings.FontColor;
      buttonAxes3dLineColor.BackColor = graph.Axes3dSettings.LineColor;
      // The axes slots are fixed by position: 0..2 are XY bottom/middle/top, 3..5 are XZ
      // front/middle/back, and 6..8 are YZ left/middle/right. Reordering either side breaks the
      // pairing between checkbox and slot.
      checkBoxAxes3dXYBottom.Checked = graph.Axes3dSettings.axes[0].Enabled;
      checkBoxAxes3dXYMiddle.Checked = graph.Axes3dSettings.axes[1].Enabled;
      checkBoxAxes3dXYTop.Checked = graph.Axes3dSettings.axes[2].Enabled;
      checkBoxAxes3dXZFront.Checked = graph.Axes3dSettings.axes[3].Enabled;
      checkBoxAxes3dXZMiddle.Checked = graph.Axes3dSettings.axes[4].Enabled;
      checkBoxAxes3dXZBack.Checked = graph.Axes3dSettings.axes[5].Enabled;
      checkBoxAxes3dYZLeft.Checked = graph.Axes3dSettings.axes[6].Enabled;
      checkBoxAxes3dYZMiddle.Checked = graph.Axes3dSettings.axes[7].Enabled;
      checkBoxAxes3dYZRight.Checked = graph.Axes3dSettings.axes[8].Enabled;
      checkBoxAxes3dXLabelsVisible.Checked = graph.Axes3dSettings.XLabelsVisible;
      checkBoxAxes3dYLabelsVisible.Checked = graph.Axes3dSettings.YLabelsVisible;
      checkBoxAxes3dZLabelsVisible.Checked = graph.Axes3dSettings.ZLabelsVisible;
      checkBoxAxes3dXAutoSpacing.Checked = graph.Axes3dSettings.XGridAutoSpacing;
      checkBoxAxes3dYAutoSpacing.Checked = graph.Axes3dSettings.YGridAutoSpacing;
      checkBoxAxes3dZAutoSpacing.Checked = graph.Axes3dSettings.ZGridAutoSpacing;
      // The "f2" format uses the current culture, so a spacing of 2.5 shows as "2.50" in en-US. OK
      // parses with double.TryParse under the same culture, so an unedited value comes back as
      // 2.5.
      textBoxAxes3dXSpacing.Text = graph.Axes3dSettings.XGridSpacing.ToString("f2");
      textBoxAxes3dYSpacing.Text = graph.Axes3dSettings.YGridSpacing.ToString("f2");
      textBoxAxes3dZSpacing.Text = graph.Axes3dSettings.ZGridSpacing.ToString("f2");
      checkBoxAxes3dXAutoDP.Checked = graph.Axes3dSettings.XLabelAutoDP;
      checkBoxAxes3dYAutoDP.Checked = graph.Axes3dSettings.YLabelAutoDP;
      checkBoxAxes3dZAutoDP.Checked = graph.Axes3dSettings.ZLabelAutoDP;
      // The label decimal places must lie in 0..6 here, or the NumericUpDown throws. This holds
      // for every DP box below as well.
      numericUpDownAxes3dXDP.Value = (decimal)graph.Axes3dSettings.XLabelDP;
      numericUpDownAxes3dYDP.Value = (decimal)graph.Axes3dSettings.YLabelDP;
      numericUpDownAxes3dZDP.Value = (decimal)graph.Axes3dSettings.ZLabelDP;
      checkBoxAxes2dVisible.Checked = graph.Axis2dSettings.Visible;
      axes2dFont = graph.Axis2dSettings.AxesFont;
      axes2dFontColor = graph.Axis2dSettings.FontColor;
      buttonAxes2dLineColor.BackColor = graph.Axis2dSettings.LineColor;
      checkBoxAxes2dXLabelsVisible.Checked = graph.Axis2dSettings.XLabelsVisible;
      checkBoxAxes2dYLabelsVisible.Checked = graph.Axis2dSettings.YLabelsVisible;
      checkBoxAxes2dZLabelsVisible.Checked = graph.Axis2dSettings.ZLabelsVisible;
      checkBoxAxes2dXAutoSpacing.Checked = graph.Axis2dSettings.XGridAutoSpacing;
      checkBoxAxes2dYAutoSpacing.Checked = graph.Axis2dSettings.YGridAutoSpacing;
      checkBoxAxes2dZAutoSpacing.Checked = graph.Axis2dSettings.ZGridAutoSpacing;
      textBoxAxes2dXSpacing.Text = graph.Axis2dSettings.XGridSpacing.ToString("f2");
      textBoxAxes2dYSpacing.Text = graph.Axis2dSettings.YGridSpacing.ToString("f2");
      textBoxAxes2dZSpacing.Text = graph.Axis2dSettings.ZGridSpacing.ToString("f2");
      checkBoxAxes2dXAutoDP.Checked = graph.Axis2dSettings.XLabelAutoDP;
      checkBoxAxes2dYAutoDP.Checked = graph.Axis2dSettings.YLabelAutoDP;
      checkBoxAxes2dZAutoDP.Checked = graph.Axis2dSettings.ZLabelAutoDP;
      numericUpDownAxes2dXDP.Value = (decimal)graph.Axis2dSettings.XLabelDP;
      numericUpDownAxes2dYDP.Value = (decimal)graph.Axis2dSettings.YLabelDP;
      numericUpDownAxes2dZDP.Value = (decimal)graph.Axis2dSettings.ZLabelDP;
      // The LookAt settings load in the same pattern as the axes: checkboxes and the line-color
      // swatch first, then the staged fonts and colors, then the axis names as plain text.
      checkBoxLookAtVisible.Checked = graph.LookAtSettings.Visible;
      buttonLookAtLineColor.BackColor = graph.LookAtSettings.LineColor;
      // It must lie in 0.01..10.
      numericUpDownLookAtLineSize.Value = (decimal)graph.LookAtSettings.LineSize;
      // It must lie in 1..100.
      numericUpDownLookAtAxesSize.Value = (decimal)graph.LookAtSettings.AxesSize;
      lookAtLabelFont = graph.LookAtSettings.LookAtLabelFont;
      lookAtLabelFontColor = graph.LookAtSettings.LabelFontColor;
      checkBoxLookAtLabelsVisible.Checked = graph.LookAtSettings.LabelsVisible;
      lookAtNameFont = graph.LookAtSettings.LookAtNameFont;
      lookAtNameFontColor = graph.LookAtSettings.NameFontColor;
      checkBoxLookAtNamesVisible.Checked = graph.LookAtSettings.NamesVisible;
      textBoxLookAtXName.Text = graph.LookAtSettings.XName;
      textBoxLookAtYName.Text = graph.LookAtSettings.YName;
      textBoxLookAtZName.Text = graph.LookAtSettings.ZName;
      // A float-to-decimal cast keeps at most about seven significant digits, so a near plane of
      // 0.1f arrives as 0.1 rather than its full binary expansion. The result must lie in
      // 0.01..10.
      numericUpDownCameraNearPlane.Value = (decimal)graph.CameraSettings.NearPlaneZ;
      numericUpDownCameraFarPlane.Value = (decimal)graph.CameraSettings.FarPlaneZ;
      numericUpDownCameraFOV.Value = (decimal)graph.CameraSettings.FovAngle;
      // The final pass sets every dependent control from the loaded checkbox states, whichever
      // handlers did or did not fire above.
      UpdateEnabledStates();
   }
   /// <summary>
   /// Writes every value that Load reads back to the graph, then redraws; the frame applies the
   /// camera's projection. The auto-spacing flags go before the spacings, because each spacing setter
   /// recomputes the grid from the flags. A spacing that does not parse is left as it was.
   /// </summary>
   private void buttonOK_Click(object sender, System.EventArgs e) {
      // One variable is reused for all six spacing parses. Each parse is only used inside its own
      // if-block.
      double spacing;
      // The values are applied in the same order Load reads them: background, light, 3d axes, 2d
      // axes, LookAt, then camera.
      graph.BackColor = buttonDrawBackColor.BackColor;
      graph.LightSettings.Enabled = checkBoxLightEnabled.Checked;
      graph.LightSettings.Ambient = buttonLightAmbient.BackColor;
      graph.LightSettings.Diffuse = buttonLightDiffuse.BackColor;
      // Trackbar values are plain ints, already limited to 0..359 for direction and -90..90 for
      // tilt by the controls.
      graph.LightSettings.DirectionDeg = trackBarDirection.Value;
      graph.LightSettings.TiltDeg = trackBarTilt.Value;
      PriviNia.Axes3d axes3d = graph.Axes3dSettings;
      axes3d.Visible = checkBoxAxes3dVisible.Checked;
      axes3d.AxesFont = axes3dFont;
      axes3d.FontColor = axes3dFontColor;
      axes3d.LineColor = buttonAxes3dLineColor.BackColor;
      // In a chained assignment the right-hand value flows to both targets. So the slot's Enabled
      // and the named flag always receive the same checkbox state, whatever the flag's setter
      // does.
      axes3d.axes[0].Enabled = axes3d.XYBottom = checkBoxAxes3dXYBottom.Checked;
      axes3d.axes[1].Enabled = axes3d.XYMiddle = checkBoxAxes3dXYMiddle.Checked;
      axes3d.axes[2].Enabled = axes3d.XYTop = checkBoxAxes3dXYTop.Checked;
      axes3d.axes[3].Enabled = axes3d.XZFront = checkBoxAxes3dXZFront.Checked;
      axes3d.axes[4].Enabled = axes3d.XZMiddle = checkBoxAxes3dXZMiddle.Checked;
      axes3d.axes[5].Enabled = axes3d.XZBack = checkBoxAxes3dXZBack.Checked;
      axes3d.axes[6].Enabled = axes3d.YZLeft = checkBoxAxes3dYZLeft.Checked;
      axes3d.axes[7].Enabled = axes3d.YZMiddle = checkBoxAxes3dYZMiddle.Checked;
      axes3d.axes[8].Enabled = axes3d.YZRight = checkBoxAxes3dYZRight.Checked;
      axes3d.XLabelsVisible = checkBoxAxes3dXLabelsVisible.Checked;
      axes3d.YLabelsVisible = checkBoxAxes3dYLabelsVisible.Checked;
      axes3d.ZLabelsVisible = checkBoxAxes3dZLabelsVisible.Checked;
      axes3d.XGridAutoSpacing = checkBoxAxes3dXAutoSpacing.Checked;
      axes3d.YGridAutoSpacing = checkBoxAxes3dYAutoSpacing.Checked;
      axes3d.ZGridAutoSpacing = checkBoxAxes3dZAutoSpacing.Checked;
      // double.TryParse accepts group separators under the current culture, so in en-US "1,000"
      // gives 1000. Empty or non-numeric text leaves the existing spacing untouched.
      if (double.TryParse(textBoxAxes3dXSpacing.Text, out spacing)) {
         axes3d.XGridSpacing = spacing;
      }
      if (double.TryParse(textBoxAxes3dYSpacing.Text, out spacing)) {
         axes3d.YGridSpacing = spacing;
      }
      if (double.TryParse(textBoxAxes3dZSpacing.Text, out spacing)) {
         axes3d.ZGridSpacing = spacing;
      }
      axes3d.XLabelAutoDP = checkBoxAxes3dXAutoDP.Checked;
      axes3d.YLabelAutoDP = checkBoxAxes3dYAutoDP.Checked;
      axes3d.ZLabelAutoDP = checkBoxAxes3dZAutoDP.Checked;
      // NumericUpDown values with zero decimal places are whole numbers from 0 to 6, so the short
      // cast never truncates or overflows.
      axes3d.XLabelDP = (short)numericUpDownAxes3dXDP.Value;
      axes3d.YLabelDP = (short)numericUpDownAxes3dYDP.Value;
      axes3d.ZLabelDP = (short)numericUpDownAxes3dZDP.Value;
      // The 2d section mirrors the 3d one, except that it has no per-plane axis slots.
      PriviNia.Axis2d axis2d = graph.Axis2dSettings;
      axis2d.Visible = checkBoxAxes2dVisible.Checked;
      axis2d.AxesFont = axes2dFont;
      axis2d.FontColor = axes2dFontColor;
      axis2d.LineColor = buttonAxes2dLineColor.BackColor;
      axis2d.XLabelsVisible = checkBoxAxes2dXLabelsVisible.Checked;
      axis2d.YLabelsVisible = checkBoxAxes2dYLabelsVisible.Checked;
      axis2d.ZLabelsVisible = checkBoxAxes2dZLabelsVisible.Checked;
      axis2d.XGridAutoSpacing = checkBoxAxes2dXAutoSpacing.Checked;
      axis2d.YGridAutoSpacing = checkBoxAxes2dYAutoSpacing.Checked;
      axis2d.ZGridAutoSpacing = checkBoxAxes2dZAutoSpacing.Checked;
      if (double.TryParse(textBoxAxes2dXSpacing.Text, out spacing)) {
         axis2d.XGridSpacing = spacing;
      }
      if (double.TryParse(textBoxAxes2dYSpacing.Text, out spacing)) {
         axis2d.YGridSpacing = spacing;
      }
      if (double.TryParse(textBoxAxes2dZSpacing.Text, out spacing)) {
         axis2d.ZGridSpacing = spacing;
      }
      axis2d.XLabelAutoDP = checkBoxAxes2dXAutoDP.Checked;
      axis2d.YLabelAutoDP = checkBoxAxes2dYAutoDP.Checked;
      axis2d.ZLabelAutoDP = checkBoxAxes2dZAutoDP.Checked;
      axis2d.XLabelDP = (short)numericUpDownAxes2dXDP.Value;
      axis2d.YLabelDP = (short)numericUpDownAxes2dYDP.Value;
      axis2d.ZLabelDP = (short)numericUpDownAxes2dZDP.Value;
      PriviNia.LookAt lookAt = graph.LookAtSettings;
      lookAt.Visible = checkBoxLookAtVisible.Checked;
      lookAt.LineColor = buttonLookAtLineColor.BackColor;
      // Decimal to float. Values such as 0.01 become the nearest float.
      lookAt.LineSize = (float)numericUpDownLookAtLineSize.Value;
      lookAt.AxesSize = (float)numericUpDownLookAtAxesSize.Value;
      // The staged fonts go to the graph only here, so a font picked and then cancelled with the
      // dialog's Cancel button never reaches it.
      lookAt.LookAtLabelFont = lookAtLabelFont;
      lookAt.LabelFontColor = lookAtLabelFontColor;
      lookAt.LabelsVisible = checkBoxLookAtLabelsVisible.Checked;
      lookAt.LookAtNameFont = lookAtNameFont;
      lookAt.NameFontColor = lookAtNameFontColor;
      lookAt.NamesVisible = checkBoxLookAtNamesVisible.Checked;
      // The names are copied verbatim, empty strings included. No trimming or validation happens
      // here.
      lookAt.XName = textBoxLookAtXName.Text;
      lookAt.YName = textBoxLookAtYName.Text;
      lookAt.ZName = textBoxLookAtZName.Text;
      // The camera values are written last, just before the redraw.
      graph.CameraSettings.NearPlaneZ = (float)numericUpDownCameraNearPlane.Value;
      graph.CameraSettings.FarPlaneZ = (float)numericUpDownCameraFarPlane.Value;
      graph.CameraSettings.FovAngle = (float)numericUpDownCameraFOV.Value;
      graph.Refresh();
   }
   /// <summary>
   /// Toggling light on or off re-runs the whole enabled-state pass rather than touching only the
   /// light group. All the checkbox handlers below do the same.
   /// </summary>
   private void checkBoxLightEnabled_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// Seeds the shared dialog with the current swatch. Only an OK result changes the button color,
   /// and that color is what buttonOK_Click later writes as the ambient light.
   /// </summary>
   private void buttonLightAmbient_Click(object sender, System.EventArgs e) {
      colorDialog.Color = buttonLightAmbient.BackColor;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         buttonLightAmbient.BackColor = colorDialog.Color;
      }
   }
   private void buttonLightDiffuse_Click(object sender, System.EventArgs e) {
      colorDialog.Color = buttonLightDiffuse.BackColor;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         buttonLightDiffuse.BackColor = colorDialog.Color;
      }
   }
   /// <summary>
   /// This keeps the read-only text box in step with the trackbar. It also fires when Load assigns
   /// Value, but only if the value differs from the current one.
   /// </summary>
   private void trackBarDirection_ValueChanged(object sender, System.EventArgs e) {
      int value;
      value = trackBarDirection.Value;
      textBoxDirection.Text = value.ToString();
   }
   /// <summary>
   /// It mirrors tilt the same way. For example, dragging to -30 shows "-30".
   /// </summary>
   private void trackBarTilt_ValueChanged(object sender, System.EventArgs e) {
      int value;
      value = trackBarTilt.Value;
      textBoxTilt.Text = value.ToString();
   }
   /// <summary>
   /// The master switch for the 3d axes. Turning it off disables every 3d control in
   /// UpdateEnabledStates.
   /// </summary>
   private void checkBoxAxes3dVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// Changes only the staged font and color. Cancel in the font dialog keeps the previous pair,
   /// and nothing reaches the graph until the settings dialog's OK.
   /// </summary>
   private void buttonAxes3dFont_Click(object sender, System.EventArgs e) {
      fontDialog.ShowColor = true;
      fontDialog.Font = axes3dFont;
      fontDialog.Color = axes3dFontColor;
      if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         axes3dFont = fontDialog.Font;
         axes3dFontColor = fontDialog.Color;
      }
   }
   /// <summary>
   /// Same pattern as the light colors. The button's BackColor holds the staged 3d line color.
   /// </summary>
   private void buttonAxes3dLineColor_Click(object sender, System.EventArgs e) {
      colorDialog.Color = buttonAxes3dLineColor.BackColor;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         buttonAxes3dLineColor.BackColor = colorDialog.Color;
      }
   }
   /// <summary>
   /// The master switch for the LookAt crosshair. It gates every LookAt control below it.
   /// </summary>
   private void checkBoxLookAtVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// Stages the LookAt label font and color in the fields that buttonOK_Click reads.
   /// </summary>
   private void buttonLookAtLabelFont_Click(object sender, System.EventArgs e) {
      fontDialog.ShowColor = true;
      fontDialog.Font = lookAtLabelFont;
      fontDialog.Color = lookAtLabelFontColor;
      if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         lookAtLabelFont = fontDialog.Font;
         lookAtLabelFontColor = fontDialog.Color;
      }
   }
   /// <summary>
   /// The button's BackColor holds the staged crosshair line color.
   /// </summary>
   private void buttonLookAtLineColor_Click(object sender, System.EventArgs e) {
      colorDialog.Color = buttonLookAtLineColor.BackColor;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         buttonLookAtLineColor.BackColor = colorDialog.Color;
      }
   }
   /// <summary>
   /// Fills the camera boxes with fixed values (near 0.1, far 100000, FOV 45). It touches only the
   /// controls; the graph changes only if OK is then pressed.
   /// </summary>
   private void buttonCameraSetDefaults_Click(object sender, System.EventArgs e) {
      float nearPlane;
      float farPlane;
      float fovAngle;
      // The literal is the double spelling of the float nearest 0.1. After the float-to-decimal
      // cast below it becomes exactly 0.1, which lies inside the near-plane range 0.01..10.
      nearPlane = (float)0.100000001490116;
      farPlane = (float)100000;
      fovAngle = (float)45;
      // All three values lie inside their NumericUpDown ranges, so these assignments do not throw.
      numericUpDownCameraNearPlane.Value = (decimal)nearPlane;
      numericUpDownCameraFarPlane.Value = (decimal)farPlane;
      numericUpDownCameraFOV.Value = (decimal)fovAngle;
   }
   /// <summary>
   /// Stages the font and color used for the X, Y and Z axis names.
   /// </summary>
   private void buttonLookAtNameFont_Click(object sender, System.EventArgs e) {
      fontDialog.ShowColor = true;
      fontDialog.Font = lookAtNameFont;
      fontDialog.Color = lookAtNameFontColor;
      if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         lookAtNameFont = fontDialog.Font;
         lookAtNameFontColor = fontDialog.Color;
      }
   }
   /// <summary>
   /// The labels checkbox gates only the labels Font... button. The names checkbox on the next
   /// handler gates the names font and the three name boxes.
   /// </summary>
   private void checkBoxLookAtLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxLookAtNamesVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// Each per-axis 3d handler re-runs the full pass. For example, hiding X labels disables X auto
   /// spacing, X auto decimals, the X spacing box and the X decimals box.
   /// </summary>
   private void checkBoxAxes3dXLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dXAutoDP_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dXAutoSpacing_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dYLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dYAutoSpacing_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dYAutoDP_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dZLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dZAutoSpacing_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes3dZAutoDP_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// The button's BackColor holds the staged graph background color.
   /// </summary>
   private void buttonDrawBackColor_Click(object sender, System.EventArgs e) {
      colorDialog.Color = buttonDrawBackColor.BackColor;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         buttonDrawBackColor.BackColor = colorDialog.Color;
      }
   }
   /// <summary>
   /// The master switch for the 2d axes, mirroring the 3d one.
   /// </summary>
   private void checkBoxAxes2dVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// The button's BackColor holds the staged 2d line color.
   /// </summary>
   private void buttonAxes2dLineColor_Click(object sender, System.EventArgs e) {
      colorDialog.Color = buttonAxes2dLineColor.BackColor;
      if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         buttonAxes2dLineColor.BackColor = colorDialog.Color;
      }
   }
   /// <summary>
   /// Stages the 2d label font and color, read by buttonOK_Click.
   /// </summary>
   private void buttonAxes2dFont_Click(object sender, System.EventArgs e) {
      fontDialog.ShowColor = true;
      fontDialog.Font = axes2dFont;
      fontDialog.Color = axes2dFontColor;
      if (fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
         axes2dFont = fontDialog.Font;
         axes2dFontColor = fontDialog.Color;
      }
   }
   /// <summary>
   /// The 2d X, Y and Z label-visibility handlers each re-run the full pass, like their 3d
   /// counterparts.
   /// </summary>
   private void checkBoxAxes2dXLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes2dYLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   private void checkBoxAxes2dZLabelsVisible_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// Shared by all six 2d auto checkboxes (spacing and decimals for X, Y and Z), since each one
   /// only needs the enabled states recomputed.
   /// </summary>
   private void axes2dAutoOption_CheckedChanged(object sender, System.EventArgs e) {
      UpdateEnabledStates();
   }
   /// <summary>
   /// When disposing, the component container, which holds imageList, is released first. The
   /// finally block ensures base.Dispose(true) still runs if that throws. On the finalizer path
   /// only the base class is involved.
   /// </summary>
   protected override void Dispose(bool disposing) {
      if (disposing) {
         try {
            DisposeComponents();
         } finally {
            base.Dispose(true);
         }
      } else {
         base.Dispose(false);
      }
   }
   /// <summary>
   /// Controls must exist before anything else, so InitializeComponent runs first. The staged fonts
   /// are null and the colors black only until Load replaces them with the graph's values, just
   /// before the form is first shown.
   /// </summary>
   internal SettingsDialog(PriviNia.GraphCtrl graphCtrl) {
      InitializeComponent();
      graph = graphCtrl;
      // A null font here stands until Load runs.
      axes3dFont = null;
      axes3dFontColor = System.Drawing.Color.Black;
      axes2dFont = null;
      axes2dFontColor = System.Drawing.Color.Black;
      lookAtLabelFont = null;
      lookAtLabelFontColor = System.Drawing.Color.Black;
      lookAtNameFont = null;
      lookAtNameFontColor = System.Drawing.Color.Black;
   }
   /// <summary>
   /// The null check covers the case where components was never created, since the field starts as
   /// null.
   /// </summary>
   private void DisposeComponents()
   {
      if ( components != null )
         components.Dispose();
   }
   /// <summary>
   /// Enables controls in layers of dependency. A master Visible (or Enabled) checkbox gates its
   /// group. A per-axis labels checkbox then gates that axis's auto options. An auto option finally
   /// disables its manual input. Disabled controls keep their values, and buttonOK_Click still
   /// writes them all.
   /// </summary>
   private void UpdateEnabledStates() {
      buttonLightAmbient.Enabled = checkBoxLightEnabled.Checked;
      buttonLightDiffuse.Enabled = checkBoxLightEnabled.Checked;
      textBoxDirection.Enabled = checkBoxLightEnabled.Checked;
      trackBarDirection.Enabled = checkBoxLightEnabled.Checked;
      textBoxTilt.Enabled = checkBoxLightEnabled.Checked;
      trackBarTilt.Enabled = checkBoxLightEnabled.Checked;
      // The 3d plane checkboxes and font and line-color buttons depend only on the master 3d
      // switch.
      buttonAxes3dFont.Enabled = checkBoxAxes3dVisible.Checked;
      buttonAxes3dLineColor.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXYBottom.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXYMiddle.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXYTop.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXZFront.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXZMiddle.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXZBack.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dYZLeft.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dYZMiddle.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dYZRight.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dXLabelsVisible.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dYLabelsVisible.Enabled = checkBoxAxes3dVisible.Checked;
      checkBoxAxes3dZLabelsVisible.Enabled = checkBoxAxes3dVisible.Checked;
      // The auto checkboxes need both the master switch and that axis's labels visibility.
      checkBoxAxes3dXAutoSpacing.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dXLabelsVisible.Checked;
      checkBoxAxes3dYAutoSpacing.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dYLabelsVisible.Checked;
      checkBoxAxes3dZAutoSpacing.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dZLabelsVisible.Checked;
      // Three conditions must all hold. For example, with 3d visible, X labels visible and auto
      // spacing off, the box is enabled; checking auto spacing disables it.
      textBoxAxes3dXSpacing.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dXLabelsVisible.Checked && !checkBoxAxes3dXAutoSpacing.Checked;
      textBoxAxes3dYSpacing.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dYLabelsVisible.Checked && !checkBoxAxes3dYAutoSpacing.Checked;
      textBoxAxes3dZSpacing.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dZLabelsVisible.Checked && !checkBoxAxes3dZAutoSpacing.Checked;
      checkBoxAxes3dXAutoDP.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dXLabelsVisible.Checked;
      checkBoxAxes3dYAutoDP.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dYLabelsVisible.Checked;
      checkBoxAxes3dZAutoDP.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dZLabelsVisible.Checked;
      // The decimals box follows the same three-way rule, with auto decimals in place of auto
      // spacing.
      numericUpDownAxes3dXDP.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dXLabelsVisible.Checked && !checkBoxAxes3dXAutoDP.Checked;
      numericUpDownAxes3dYDP.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dYLabelsVisible.Checked && !checkBoxAxes3dYAutoDP.Checked;
      numericUpDownAxes3dZDP.Enabled = checkBoxAxes3dVisible.Checked && checkBoxAxes3dZLabelsVisible.Checked && !checkBoxAxes3dZAutoDP.Checked;
      // The 2d rules repeat the 3d layering exactly, minus the per-plane checkboxes.
      buttonAxes2dFont.Enabled = checkBoxAxes2dVisible.Checked;
      buttonAxes2dLineColor.Enabled = checkBoxAxes2dVisible.Checked;
      checkBoxAxes2dXLabelsVisible.Enabled = checkBoxAxes2dVisible.Checked;
      checkBoxAxes2dYLabelsVisible.Enabled = checkBoxAxes2dVisible.Checked;
      checkBoxAxes2dZLabelsVisible.Enabled = checkBoxAxes2dVisible.Checked;
      checkBoxAxes2dXAutoSpacing.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dXLabelsVisible.Checked;
      checkBoxAxes2dYAutoSpacing.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dYLabelsVisible.Checked;
      checkBoxAxes2dZAutoSpacing.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dZLabelsVisible.Checked;
      textBoxAxes2dXSpacing.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dXLabelsVisible.Checked && !checkBoxAxes2dXAutoSpacing.Checked;
      textBoxAxes2dYSpacing.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dYLabelsVisible.Checked && !checkBoxAxes2dYAutoSpacing.Checked;
      textBoxAxes2dZSpacing.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dZLabelsVisible.Checked && !checkBoxAxes2dZAutoSpacing.Checked;
      checkBoxAxes2dXAutoDP.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dXLabelsVisible.Checked;
      checkBoxAxes2dYAutoDP.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dYLabelsVisible.Checked;
      checkBoxAxes2dZAutoDP.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dZLabelsVisible.Checked;
      numericUpDownAxes2dXDP.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dXLabelsVisible.Checked && !checkBoxAxes2dXAutoDP.Checked;
      numericUpDownAxes2dYDP.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dYLabelsVisible.Checked && !checkBoxAxes2dYAutoDP.Checked;
      numericUpDownAxes2dZDP.Enabled = checkBoxAxes2dVisible.Checked && checkBoxAxes2dZLabelsVisible.Checked && !checkBoxAxes2dZAutoDP.Checked;
      // Size and color inputs depend only on the crosshair being visible.
      numericUpDownLookAtLineSize.Enabled = checkBoxLookAtVisible.Checked;
      numericUpDownLookAtAxesSize.Enabled = checkBoxLookAtVisible.Checked;
      buttonLookAtLineColor.Enabled = checkBoxLookAtVisible.Checked;
      checkBoxLookAtLabelsVisible.Enabled = checkBoxLookAtVisible.Checked;
      // The labels font needs both the crosshair and its labels to be visible.
      buttonLookAtLabelFont.Enabled = checkBoxLookAtVisible.Checked && checkBoxLookAtLabelsVisible.Checked;
      checkBoxLookAtNamesVisible.Enabled = checkBoxLookAtVisible.Checked;
      buttonLookAtNameFont.Enabled = checkBoxLookAtVisible.Checked && checkBoxLookAtNamesVisible.Checked;
      // The name boxes need the crosshair and names to be visible. When they are disabled, their
      // text is still written to the graph on OK.
      textBoxLookAtXName.Enabled = checkBoxLookAtVisible.Checked && checkBoxLookAtNamesVisible.Checked;
      textBoxLookAtYName.Enabled = checkBoxLookAtVisible.Checked && checkBoxLookAtNamesVisible.Checked;
      textBoxLookAtZName.Enabled = checkBoxLookAtVisible.Checked && checkBoxLookAtNamesVisible.Checked;
   }
}
