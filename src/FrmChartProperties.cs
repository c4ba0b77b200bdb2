/*
 * A modal dialog that edits chart display settings (title, legend, gridlines, cutoff line,
 * scrollbars, axis ranges, graph type and voltage notes) for one ChartProperties value. ShowDialog
 * stores the caller's value in _properties and then shows the form. OnPopulateForm, a base-class
 * hook, reads that field to fill the controls, so ShowDialog must set it before the base class
 * calls the hook. OnPopulateForm also builds the graph-type list for the test type. Only when the
 * dialog returns OK are the control values copied back into the caller's value.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;

namespace IXMENEX
{
	public class FrmChartProperties : frmOKCancelApplyBase
	{
		private IContainer components;

		private Label label1;

		private TextBox txtTitle;

		private GroupBox groupBox1;

		private CheckBox chkYAxisScrollbar;

		private CheckBox chkXAxisScrollbar;

		private CheckBox chkCutoffVoltageLine;

		private CheckBox chkGridlines;

		private CheckBox chkLegend;

		private TextBox txtMinY;

		private Label label3;

		private TextBox txtMaxY;

		private TextBox txtMaxX;

		private Label label4;

		private TextBox txtMinX;

		private CheckBox chkManualXAxis;

		private CheckBox chkManualYAxis;

		/// <summary>
		/// The settings being edited, set only by ShowDialog. OnPopulateForm, the cboSetup methods
		/// and the graph-type handler read it for initial values.
		/// </summary>
		private ChartProperties _properties;

		/// <summary>
		/// Holds ComboItem entries whose Value is a GraphType, so SelectedItem is cast back through
		/// ComboItem.
		/// </summary>
		private ComboBox cboGraphType;

		private Label lbGraphType;

		private CheckBox chkShowVoltageNotes;

		private Panel panel1;

		public FrmChartProperties()
		{
			// InitializeComponent must run first, because it creates every control and wires the
			// event handlers.
			this.InitializeComponent();
			this.InitForm();
		}

		/// <summary>
		/// The min and max boxes accept input only while manual range is checked. The same rule
		/// applies to the Y axis below.
		/// </summary>
		private void chkManualXAxis_CheckedChanged(object sender, EventArgs e)
		{
			this.txtMinX.Enabled = this.chkManualXAxis.Checked;
			this.txtMaxX.Enabled = this.chkManualXAxis.Checked;
		}

		private void chkManualYAxis_CheckedChanged(object sender, EventArgs e)
		{
			this.txtMinY.Enabled = this.chkManualYAxis.Checked;
			this.txtMaxY.Enabled = this.chkManualYAxis.Checked;
		}

		private void cboGraphType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Voltage notes are offered only while the selected graph is Watts, and only the
			// PowerProfile list contains Watts.
			this.chkShowVoltageNotes.Enabled = GraphType.Watts == (IXMENEX.GraphType)((FrmChartProperties.ComboItem)this.cboGraphType.SelectedItem).Value;
			// Disabling the box also clears it, so the OK branch then saves ShowVoltageNotes as
			// false. For example, a PowerProfile chart left on the Amps entry loses a stored true.
			this.chkShowVoltageNotes.Checked = this.chkShowVoltageNotes.Enabled && this._properties.ShowVoltageNotes;
		}

		/// <summary>
		/// props is never reassigned. Its members are written only on OK, so Cancel leaves it as it
		/// was.
		/// </summary>
		public DialogResult ShowDialog(Form parent, ref ChartProperties props)
		{
			this._properties = props;
			// Gives the title box the initial focus when the dialog opens.
			this.txtTitle.Select();
			DialogResult dialogResult = base.ShowDialog(parent);
			if (dialogResult == DialogResult.OK)
			{
				props.Title = this.txtTitle.Text;
				props.ShowLegend = this.chkLegend.Checked;
				props.ShowGridLines = this.chkGridlines.Checked;
				props.ShowCutoffVoltage = this.chkCutoffVoltageLine.Checked;
				props.ShowXAxisScrollbar = this.chkXAxisScrollbar.Checked;
				props.ShowYAxisScrollbar = this.chkYAxisScrollbar.Checked;
				props.ShowVoltageNotes = this.chkShowVoltageNotes.Checked;
				props.ManualXRange = this.chkManualXAxis.Checked;
				// The range boxes are parsed even when manual range is off; a box that does not
				// hold a number keeps the stored value. OnPopulateForm writes them as "0.000" in the current culture, and
				// Parse reads them back in that culture, for example 1.5 becomes "1.500" and then
				// 1.5 again.
				double parsed;
				props.MinX = double.TryParse(this.txtMinX.Text, out parsed) ? parsed : props.MinX;
				props.MaxX = double.TryParse(this.txtMaxX.Text, out parsed) ? parsed : props.MaxX;
				props.ManualYRange = this.chkManualYAxis.Checked;
				props.MinY = double.TryParse(this.txtMinY.Text, out parsed) ? parsed : props.MinY;
				props.MaxY = double.TryParse(this.txtMaxY.Text, out parsed) ? parsed : props.MaxY;
				// If nothing is selected, the graph becomes Minutes. This happens when a cboSetup
				// method's switch reaches no SelectedIndex assignment, or when the test type
				// builds no list. For example, a DutyCycle chart stored as Ragone comes back as
				// Minutes.
				props.Graph = (FrmChartProperties.ComboItem)this.cboGraphType.SelectedItem != null ? (IXMENEX.GraphType)((FrmChartProperties.ComboItem)this.cboGraphType.SelectedItem).Value : GraphType.Minutes;
			}
			return dialogResult;
		}

		private void InitForm()
		{
		}

		protected override void OnPopulateForm()
		{
			this.txtTitle.Text = this._properties.Title;
			this.chkLegend.Checked = this._properties.ShowLegend;
			this.chkGridlines.Checked = this._properties.ShowGridLines;
			this.chkCutoffVoltageLine.Checked = this._properties.ShowCutoffVoltage;
			this.chkXAxisScrollbar.Checked = this._properties.ShowXAxisScrollbar;
			this.chkYAxisScrollbar.Checked = this._properties.ShowYAxisScrollbar;
			this.chkManualXAxis.Checked = this._properties.ManualXRange;
			this.txtMinX.Text = this._properties.MinX.ToString("0.000");
			this.txtMaxX.Text = this._properties.MaxX.ToString("0.000");
			this.chkManualYAxis.Checked = this._properties.ManualYRange;
			this.txtMinY.Text = this._properties.MinY.ToString("0.000");
			this.txtMaxY.Text = this._properties.MaxY.ToString("0.000");
			// Assigning Checked its current value raises no CheckedChanged. These direct calls
			// keep the range boxes' enabled state in step with the checkboxes in every case.
			this.chkManualXAxis_CheckedChanged(this, EventArgs.Empty);
			this.chkManualYAxis_CheckedChanged(this, EventArgs.Empty);
			// Several setup methods hide the combo and its label. Both are shown first, so each
			// population starts visible.
			this.cboGraphType.Visible = true;
			this.lbGraphType.Visible = true;
			// EndUpdate sits in finally so redrawing resumes even if a setup method throws.
			this.cboGraphType.BeginUpdate();
			try
			{
				this.cboGraphType.Items.Clear();
				// A test type not listed here leaves the list empty and visible, and OK then saves
				// Minutes.
				switch (this._properties.Test)
				{
					case TestType.ChargeMonitor:
					{
						this.cboSetup_ChargeMonitor_MultipleDischarge();
						break;
					}
					case TestType.ChargeDischarge:
					{
						this.cboSetup_Discharge_ChargeDischarge();
						break;
					}
					case TestType.Discharge:
					{
						this.cboSetup_Discharge_ChargeDischarge();
						break;
					}
					case TestType.ConstantPower:
					{
						this.cboSetup_DutyCycle_ConstantPower_ConstantResistance();
						break;
					}
					case TestType.ConstantResistance:
					{
						this.cboSetup_DutyCycle_ConstantPower_ConstantResistance();
						break;
					}
					case TestType.DutyCycle:
					{
						this.cboSetup_DutyCycle_ConstantPower_ConstantResistance();
						break;
					}
					case TestType.MultipleDischarge:
					{
						this.cboSetup_ChargeMonitor_MultipleDischarge();
						break;
					}
					case TestType.PowerProfile:
					{
						this.cboSetup_PowerProfile();
						break;
					}
					case TestType.QuickTest:
					{
						this.cboSetup_QuickTest();
						break;
					}
					case TestType.TimedDischarge:
					{
						this.cboSetup_TimedDischarge();
						break;
					}
					case TestType.Dynamic:
					{
						this.cboSetup_Dynamic();
						break;
					}
				}
			}
			finally
			{
				this.cboGraphType.EndUpdate();
			}
		}

		/// <summary>
		/// Lists the four time and energy graphs; the index order matches the Add order. Any other
		/// stored graph hides the combo and label and leaves nothing selected.
		/// </summary>
		private void cboSetup_ChargeMonitor_MultipleDischarge()
		{
			try
			{
				this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.AmpHrs, "AmpHrs"));
				this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.WattHrs, "WattHrs"));
				this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Minutes, "Minutes"));
				this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Seconds, "Seconds"));
				switch (this._properties.Graph)
				{
					case GraphType.AmpHrs:
					{
						this.cboGraphType.SelectedIndex = 0;
						break;
					}
					case GraphType.WattHrs:
					{
						this.cboGraphType.SelectedIndex = 1;
						break;
					}
					case GraphType.Minutes:
					{
						this.cboGraphType.SelectedIndex = 2;
						break;
					}
					case GraphType.Seconds:
					{
						this.cboGraphType.SelectedIndex = 3;
						break;
					}
					default:
					{
						this.cboGraphType.Visible = false;
						this.lbGraphType.Visible = false;
						break;
					}
				}
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Same four graphs, with Ragone optionally added as index 4. A stored graph outside these
		/// five returns early with nothing selected.
		/// </summary>
		private void cboSetup_Discharge_ChargeDischarge()
		{
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.AmpHrs, "AmpHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.WattHrs, "WattHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Minutes, "Minutes"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Seconds, "Seconds"));
			// && binds tighter than ||. Ragone is offered when an extended unit is connected on a
			// Discharge test, or whenever the stored graph already is Ragone. For example, a
			// ChargeDischarge chart stored as Ragone still shows it.
			if (Program.AnyExtendedConnected() && this._properties.Test == TestType.Discharge || this._properties.Graph == GraphType.Ragone)
			{
				this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Ragone, "Ragone"));
			}
			switch (this._properties.Graph)
			{
				case GraphType.AmpHrs:
				{
					this.cboGraphType.SelectedIndex = 0;
					break;
				}
				case GraphType.WattHrs:
				{
					this.cboGraphType.SelectedIndex = 1;
					break;
				}
				case GraphType.Minutes:
				{
					this.cboGraphType.SelectedIndex = 2;
					break;
				}
				case GraphType.Seconds:
				{
					this.cboGraphType.SelectedIndex = 3;
					break;
				}
				default:
				{
					return;
				}
				case GraphType.Ragone:
				{
					this.cboGraphType.SelectedIndex = 4;
					// With no extended unit connected, the combo is disabled so a stored Ragone
					// choice stays selected and unchanged. Otherwise the combo is re-enabled.
					if (!Program.AnyExtendedConnected())
					{
						this.cboGraphType.Enabled = false;
					}
					else
					{
						this.cboGraphType.Enabled = true;
					}
					break;
				}
			}
		}

		/// <summary>
		/// The stored Ragone graph hides the combo and label without selecting anything, so OK
		/// saves Minutes. Other unlisted values return with the combo visible but empty of
		/// selection.
		/// </summary>
		private void cboSetup_DutyCycle_ConstantPower_ConstantResistance()
		{
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.AmpHrs, "AmpHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.WattHrs, "WattHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Minutes, "Minutes"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Seconds, "Seconds"));
			switch (this._properties.Graph)
			{
				case GraphType.AmpHrs:
				{
					this.cboGraphType.SelectedIndex = 0;
					break;
				}
				case GraphType.WattHrs:
				{
					this.cboGraphType.SelectedIndex = 1;
					break;
				}
				case GraphType.Minutes:
				{
					this.cboGraphType.SelectedIndex = 2;
					break;
				}
				case GraphType.Seconds:
				{
					this.cboGraphType.SelectedIndex = 3;
					break;
				}
				default:
				{
					return;
				}
				case GraphType.Ragone:
				{
					this.cboGraphType.Visible = false;
					this.lbGraphType.Visible = false;
					break;
				}
			}
		}

		/// <summary>
		/// Builds the same list with the same selection rules as the duty cycle, constant power and
		/// constant resistance tests.
		/// </summary>
		private void cboSetup_Dynamic()
		{
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.AmpHrs, "AmpHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.WattHrs, "WattHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Minutes, "Minutes"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Seconds, "Seconds"));
			switch (this._properties.Graph)
			{
				case GraphType.AmpHrs:
				{
					this.cboGraphType.SelectedIndex = 0;
					break;
				}
				case GraphType.WattHrs:
				{
					this.cboGraphType.SelectedIndex = 1;
					break;
				}
				case GraphType.Minutes:
				{
					this.cboGraphType.SelectedIndex = 2;
					break;
				}
				case GraphType.Seconds:
				{
					this.cboGraphType.SelectedIndex = 3;
					break;
				}
				default:
				{
					return;
				}
				case GraphType.Ragone:
				{
					this.cboGraphType.Visible = false;
					this.lbGraphType.Visible = false;
					break;
				}
			}
		}

		/// <summary>
		/// Only two current-based graphs are offered. Any stored graph other than Watts selects
		/// index 0, so a stored Minutes comes back as Amps on OK.
		/// </summary>
		private void cboSetup_PowerProfile()
		{
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Amps, "Voltage(y) vs. Current(x)"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Watts, "Power(y) vs. Current(x)"));
			GraphType graph = this._properties.Graph;
			if (graph != GraphType.Watts)
			{
				this.cboGraphType.SelectedIndex = 0;
				return;
			}
			this.cboGraphType.SelectedIndex = 1;
		}

		/// <summary>
		/// Uses the same four-entry list. Ragone hides the selector; other unlisted values leave it
		/// shown with nothing selected.
		/// </summary>
		private void cboSetup_QuickTest()
		{
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.AmpHrs, "AmpHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.WattHrs, "WattHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Minutes, "Minutes"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Seconds, "Seconds"));
			switch (this._properties.Graph)
			{
				case GraphType.AmpHrs:
				{
					this.cboGraphType.SelectedIndex = 0;
					break;
				}
				case GraphType.WattHrs:
				{
					this.cboGraphType.SelectedIndex = 1;
					break;
				}
				case GraphType.Minutes:
				{
					this.cboGraphType.SelectedIndex = 2;
					break;
				}
				case GraphType.Seconds:
				{
					this.cboGraphType.SelectedIndex = 3;
					break;
				}
				default:
				{
					return;
				}
				case GraphType.Ragone:
				{
					this.cboGraphType.Visible = false;
					this.lbGraphType.Visible = false;
					break;
				}
			}
		}

		/// <summary>
		/// Like the charge monitor list, any stored graph outside the four hides the combo and
		/// label.
		/// </summary>
		private void cboSetup_TimedDischarge()
		{
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.AmpHrs, "AmpHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.WattHrs, "WattHrs"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Minutes, "Minutes"));
			this.cboGraphType.Items.Add(new ComboItem(IXMENEX.GraphType.Seconds, "Seconds"));
			switch (this._properties.Graph)
			{
				case GraphType.AmpHrs:
				{
					this.cboGraphType.SelectedIndex = 0;
					break;
				}
				case GraphType.WattHrs:
				{
					this.cboGraphType.SelectedIndex = 1;
					break;
				}
				case GraphType.Minutes:
				{
					this.cboGraphType.SelectedIndex = 2;
					break;
				}
				case GraphType.Seconds:
				{
					this.cboGraphType.SelectedIndex = 3;
					break;
				}
				default:
				{
					this.cboGraphType.Visible = false;
					this.lbGraphType.Visible = false;
					break;
				}
			}
		}

		/// <summary>
		/// An exception from the base OK handling goes to Program.ErrorHandler instead of leaving
		/// this method.
		/// </summary>
		protected override void OnOK()
		{
			try
			{
				base.OnOK();
			}
			catch (Exception exception1)
			{
				Program.ErrorHandler(exception1);
			}
		}

		/// <summary>
		/// Disposes the designer container only on an explicit dispose, then lets the base form
		/// release the rest.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out the controls and wires the range and graph-type handlers. It also
		/// repositions the inherited OK, Cancel and Apply buttons below the white panel and hides
		/// Apply. Each SetChildIndex call moves a control to the front, so the panel, moved last,
		/// ends up frontmost.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(FrmChartProperties));
			this.label1 = new Label();
			this.txtTitle = new TextBox();
			this.groupBox1 = new GroupBox();
			this.chkYAxisScrollbar = new CheckBox();
			this.chkXAxisScrollbar = new CheckBox();
			this.chkCutoffVoltageLine = new CheckBox();
			this.chkGridlines = new CheckBox();
			this.chkLegend = new CheckBox();
			this.txtMinY = new TextBox();
			this.label3 = new Label();
			this.txtMaxY = new TextBox();
			this.txtMaxX = new TextBox();
			this.label4 = new Label();
			this.txtMinX = new TextBox();
			this.chkManualXAxis = new CheckBox();
			this.chkManualYAxis = new CheckBox();
			this.cboGraphType = new ComboBox();
			this.lbGraphType = new Label();
			this.chkShowVoltageNotes = new CheckBox();
			this.panel1 = new Panel();
			this.groupBox1.SuspendLayout();
			this.panel1.SuspendLayout();
			base.SuspendLayout();
			this.btnApply.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnApply.Location = new Point(18, 318);
			this.btnApply.Margin = new Padding(4);
			this.btnApply.Visible = false;
			this.btnCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnCancel.Location = new Point(210, 318);
			this.btnCancel.Margin = new Padding(4);
			this.btnOK.Anchor = AnchorStyles.Top | AnchorStyles.Right;
			this.btnOK.Location = new Point(114, 318);
			this.btnOK.Margin = new Padding(4);
			this.label1.AutoSize = true;
			this.label1.Location = new Point(9, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(30, 13);
			this.label1.TabIndex = 105;
			this.label1.Text = "Title:";
			this.txtTitle.Location = new Point(12, 24);
			this.txtTitle.Name = "txtTitle";
			this.txtTitle.Size = new System.Drawing.Size(239, 20);
			this.txtTitle.TabIndex = 1;
			this.groupBox1.Controls.Add(this.chkYAxisScrollbar);
			this.groupBox1.Controls.Add(this.chkXAxisScrollbar);
			this.groupBox1.Controls.Add(this.chkCutoffVoltageLine);
			this.groupBox1.Controls.Add(this.chkGridlines);
			this.groupBox1.Controls.Add(this.chkLegend);
			this.groupBox1.Location = new Point(12, 50);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(239, 135);
			this.groupBox1.TabIndex = 2;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Show";
			this.chkYAxisScrollbar.AutoSize = true;
			this.chkYAxisScrollbar.Location = new Point(6, 111);
			this.chkYAxisScrollbar.Name = "chkYAxisScrollbar";
			this.chkYAxisScrollbar.Size = new System.Drawing.Size(99, 17);
			this.chkYAxisScrollbar.TabIndex = 7;
			this.chkYAxisScrollbar.Text = "Y-Axis Scrollbar";
			this.chkYAxisScrollbar.UseVisualStyleBackColor = true;
			this.chkXAxisScrollbar.AutoSize = true;
			this.chkXAxisScrollbar.Location = new Point(6, 88);
			this.chkXAxisScrollbar.Name = "chkXAxisScrollbar";
			this.chkXAxisScrollbar.Size = new System.Drawing.Size(99, 17);
			this.chkXAxisScrollbar.TabIndex = 6;
			this.chkXAxisScrollbar.Text = "X-Axis Scrollbar";
			this.chkXAxisScrollbar.UseVisualStyleBackColor = true;
			this.chkCutoffVoltageLine.AutoSize = true;
			this.chkCutoffVoltageLine.Location = new Point(6, 65);
			this.chkCutoffVoltageLine.Name = "chkCutoffVoltageLine";
			this.chkCutoffVoltageLine.Size = new System.Drawing.Size(116, 17);
			this.chkCutoffVoltageLine.TabIndex = 5;
			this.chkCutoffVoltageLine.Text = "Cutoff Voltage Line";
			this.chkCutoffVoltageLine.UseVisualStyleBackColor = true;
			this.chkGridlines.AutoSize = true;
			this.chkGridlines.Location = new Point(6, 42);
			this.chkGridlines.Name = "chkGridlines";
			this.chkGridlines.Size = new System.Drawing.Size(66, 17);
			this.chkGridlines.TabIndex = 4;
			this.chkGridlines.Text = "Gridlines";
			this.chkGridlines.UseVisualStyleBackColor = true;
			this.chkLegend.AutoSize = true;
			this.chkLegend.Location = new Point(6, 19);
			this.chkLegend.Name = "chkLegend";
			this.chkLegend.Size = new System.Drawing.Size(62, 17);
			this.chkLegend.TabIndex = 3;
			this.chkLegend.Text = "Legend";
			this.chkLegend.UseVisualStyleBackColor = true;
			this.txtMinY.Location = new Point(107, 217);
			this.txtMinY.Name = "txtMinY";
			this.txtMinY.Size = new System.Drawing.Size(59, 20);
			this.txtMinY.TabIndex = 12;
			this.label3.AutoSize = true;
			this.label3.Location = new Point(172, 220);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(16, 13);
			this.label3.TabIndex = 110;
			this.label3.Text = "to";
			this.txtMaxY.Location = new Point(192, 217);
			this.txtMaxY.Name = "txtMaxY";
			this.txtMaxY.Size = new System.Drawing.Size(59, 20);
			this.txtMaxY.TabIndex = 13;
			this.txtMaxX.Location = new Point(192, 191);
			this.txtMaxX.Name = "txtMaxX";
			this.txtMaxX.Size = new System.Drawing.Size(59, 20);
			this.txtMaxX.TabIndex = 10;
			this.label4.AutoSize = true;
			this.label4.Location = new Point(172, 194);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(16, 13);
			this.label4.TabIndex = 114;
			this.label4.Text = "to";
			this.txtMinX.Location = new Point(107, 191);
			this.txtMinX.Name = "txtMinX";
			this.txtMinX.Size = new System.Drawing.Size(59, 20);
			this.txtMinX.TabIndex = 9;
			this.chkManualXAxis.AutoSize = true;
			this.chkManualXAxis.Location = new Point(13, 193);
			this.chkManualXAxis.Name = "chkManualXAxis";
			this.chkManualXAxis.Size = new System.Drawing.Size(93, 17);
			this.chkManualXAxis.TabIndex = 8;
			this.chkManualXAxis.Text = "X-Axis Range:";
			this.chkManualXAxis.UseVisualStyleBackColor = true;
			this.chkManualXAxis.CheckedChanged += new EventHandler(this.chkManualXAxis_CheckedChanged);
			this.chkManualYAxis.AutoSize = true;
			this.chkManualYAxis.Location = new Point(13, 219);
			this.chkManualYAxis.Name = "chkManualYAxis";
			this.chkManualYAxis.Size = new System.Drawing.Size(93, 17);
			this.chkManualYAxis.TabIndex = 11;
			this.chkManualYAxis.Text = "Y-Axis Range:";
			this.chkManualYAxis.UseVisualStyleBackColor = true;
			this.chkManualYAxis.CheckedChanged += new EventHandler(this.chkManualYAxis_CheckedChanged);
			this.cboGraphType.FormattingEnabled = true;
			this.cboGraphType.Location = new Point(107, 252);
			this.cboGraphType.Name = "cboGraphType";
			this.cboGraphType.Size = new System.Drawing.Size(144, 21);
			this.cboGraphType.TabIndex = 115;
			this.cboGraphType.SelectedIndexChanged += new EventHandler(this.cboGraphType_SelectedIndexChanged);
			this.lbGraphType.Location = new Point(9, 255);
			this.lbGraphType.Name = "lbGraphType";
			this.lbGraphType.Size = new System.Drawing.Size(76, 18);
			this.lbGraphType.TabIndex = 116;
			this.lbGraphType.Text = "Graph Type:";
			this.lbGraphType.TextAlign = ContentAlignment.TopRight;
			this.chkShowVoltageNotes.AutoSize = true;
			this.chkShowVoltageNotes.Location = new Point(13, 279);
			this.chkShowVoltageNotes.Name = "chkShowVoltageNotes";
			this.chkShowVoltageNotes.Size = new System.Drawing.Size(119, 17);
			this.chkShowVoltageNotes.TabIndex = 117;
			this.chkShowVoltageNotes.Text = "View Voltage Notes";
			this.chkShowVoltageNotes.UseVisualStyleBackColor = true;
			this.panel1.BackColor = SystemColors.ControlLightLight;
			this.panel1.Controls.Add(this.groupBox1);
			this.panel1.Controls.Add(this.chkShowVoltageNotes);
			this.panel1.Controls.Add(this.label1);
			this.panel1.Controls.Add(this.lbGraphType);
			this.panel1.Controls.Add(this.txtTitle);
			this.panel1.Controls.Add(this.cboGraphType);
			this.panel1.Controls.Add(this.txtMinY);
			this.panel1.Controls.Add(this.chkManualYAxis);
			this.panel1.Controls.Add(this.label3);
			this.panel1.Controls.Add(this.chkManualXAxis);
			this.panel1.Controls.Add(this.txtMaxY);
			this.panel1.Controls.Add(this.txtMaxX);
			this.panel1.Controls.Add(this.txtMinX);
			this.panel1.Controls.Add(this.label4);
			this.panel1.Location = new Point(0, -2);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(314, 313);
			this.panel1.TabIndex = 118;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(311, 355);
			base.Controls.Add(this.panel1);
			base.FormBorderStyle = FormBorderStyle.FixedDialog;
			base.Icon = (Icon)componentResourceManager.GetObject("$this.Icon");
			base.Margin = new Padding(4);
			base.Name = "FrmChartProperties";
			this.Text = "Chart Properties";
			base.Controls.SetChildIndex(this.btnApply, 0);
			base.Controls.SetChildIndex(this.btnCancel, 0);
			base.Controls.SetChildIndex(this.btnOK, 0);
			base.Controls.SetChildIndex(this.panel1, 0);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Pairs a value with its display text. The combo shows ToString because no DisplayMember
		/// is set.
		/// </summary>
		private class ComboItem
		{
			private readonly object _value;

			private readonly string _displayValue;

			public object Value
			{
				get
				{
					return this._value;
				}
			}

			public ComboItem(object value, string displayValue)
			{
				this._value = value;
				this._displayValue = displayValue;
			}

			public override string ToString()
			{
				return this._displayValue;
			}
		}
	}
}
