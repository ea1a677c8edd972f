/*
 * Edits the configuration of one of two sensors whose settings live in sdrCore.Setup, on a Windows
 * CE form. SetContent must run before the form is shown. It rebuilds the sensor-type list from the
 * unit's options and firmware version, then copies the stored values for the chosen sensor into
 * the controls. Each change of the selected type goes through EnableDisableFields, which enables
 * only the fields that type uses and records the type in currentType. Changed and the
 * averaging-time check both read currentType, and Changed compares every control against the
 * stored setup.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Garvevex.SDRComm;

namespace Garvevex.SDRCommPPC
{
	/// <summary>
	/// Encapsulates the Configure Sensor functional area.
	/// </summary>
	public class SensorDlg : System.Windows.Forms.Form
	{
        /// <summary>
        /// Shared core whose Setup and Status supply both the values shown and the options that
        /// decide which sensor types are offered.
        /// </summary>
        private Garvevex.SDRComm.SDRCore sdrCore;
        
        /// <summary>
        /// Sensor number: 1 selects the primary Setup fields, and any other value selects the
        /// fields ending in 2.
        /// </summary>
        private int sensor;
		
		/// <summary>
		/// Type currently chosen in the dialog. It starts as the stored type and is overwritten by
		/// EnableDisableFields on every selection change.
		/// </summary>
		internal ESensorTypes currentType;
		internal System.Windows.Forms.ComboBox cbWheelSize;
		internal System.Windows.Forms.ComboBox cbRotation;
		internal System.Windows.Forms.Label labelWheelSize;
		internal System.Windows.Forms.Label labelAnalogWarmup;
		internal System.Windows.Forms.Label labelSlope;
        internal System.Windows.Forms.TextBox textOffset;
        internal System.Windows.Forms.Label labelOffset;
		internal System.Windows.Forms.TextBox textSlope;
        private Microsoft.WindowsCE.Forms.InputPanel inputPanel;
        private System.Windows.Forms.MainMenu mainMenu1;
		internal System.Windows.Forms.ComboBox cbSensorType;
		private System.Windows.Forms.Label labelSensorType;
        internal System.Windows.Forms.TextBox textAveragingTime;
        internal System.Windows.Forms.Label labelAveragingTime;
        internal System.Windows.Forms.TextBox textSDICommand;
        internal System.Windows.Forms.TextBox textSDIParam;
        internal System.Windows.Forms.TextBox textSDIAddress;
        internal System.Windows.Forms.Label labelSDICommand;
        internal System.Windows.Forms.Label labelSDIParam;
        internal System.Windows.Forms.Label labelSDIAddress;
		internal System.Windows.Forms.TextBox textWarmup;
		internal System.Windows.Forms.Label labelRotation;

		public SensorDlg(SDRCore core, int sensor)
		{
			// The items the designer code adds to cbSensorType are cleared and replaced by
			// SetContent.
			InitializeComponent();

			this.sdrCore = core;
            this.sensor = sensor;

            if (sensor == 1)
                currentType = sdrCore.Setup.SensorType;
            else
                currentType = sdrCore.Setup.SensorType2;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.cbWheelSize = new System.Windows.Forms.ComboBox();
			this.cbRotation = new System.Windows.Forms.ComboBox();
			this.labelWheelSize = new System.Windows.Forms.Label();
			this.labelRotation = new System.Windows.Forms.Label();
			this.textWarmup = new System.Windows.Forms.TextBox();
			this.labelAnalogWarmup = new System.Windows.Forms.Label();
			this.textOffset = new System.Windows.Forms.TextBox();
			this.labelOffset = new System.Windows.Forms.Label();
			this.textSlope = new System.Windows.Forms.TextBox();
			this.labelSlope = new System.Windows.Forms.Label();
			this.inputPanel = new Microsoft.WindowsCE.Forms.InputPanel();
			this.mainMenu1 = new System.Windows.Forms.MainMenu();
			this.cbSensorType = new System.Windows.Forms.ComboBox();
			this.labelSensorType = new System.Windows.Forms.Label();
			this.textAveragingTime = new System.Windows.Forms.TextBox();
			this.labelAveragingTime = new System.Windows.Forms.Label();
			this.textSDICommand = new System.Windows.Forms.TextBox();
			this.labelSDICommand = new System.Windows.Forms.Label();
			this.textSDIParam = new System.Windows.Forms.TextBox();
			this.labelSDIParam = new System.Windows.Forms.Label();
			this.textSDIAddress = new System.Windows.Forms.TextBox();
			this.labelSDIAddress = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// cbWheelSize
			//
			this.cbWheelSize.Items.Add("18  inches");
			this.cbWheelSize.Items.Add("12  inches");
			this.cbWheelSize.Items.Add("375 mm");
			this.cbWheelSize.Location = new System.Drawing.Point(112, 76);
			this.cbWheelSize.Name = "cbWheelSize";
			this.cbWheelSize.Size = new System.Drawing.Size(120, 22);
			this.cbWheelSize.TabIndex = 16;
			// 
			// cbRotation
			// 
			this.cbRotation.Items.Add("Clockwise");
			this.cbRotation.Items.Add("CounterCW");
			this.cbRotation.Location = new System.Drawing.Point(112, 52);
			this.cbRotation.Name = "cbRotation";
			this.cbRotation.Size = new System.Drawing.Size(120, 22);
			this.cbRotation.TabIndex = 17;
			// 
			// labelWheelSize
			//
			this.labelWheelSize.Location = new System.Drawing.Point(8, 80);
			this.labelWheelSize.Name = "labelWheelSize";
			this.labelWheelSize.Size = new System.Drawing.Size(100, 20);
			this.labelWheelSize.Text = "Wheel size:";
			this.labelWheelSize.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labelRotation
			// 
			this.labelRotation.Location = new System.Drawing.Point(8, 56);
			this.labelRotation.Name = "labelRotation";
			this.labelRotation.Size = new System.Drawing.Size(100, 20);
			this.labelRotation.Text = "Rotation:";
			this.labelRotation.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textWarmup
			// 
			this.textWarmup.Location = new System.Drawing.Point(112, 100);
			this.textWarmup.Name = "textWarmup";
			this.textWarmup.Size = new System.Drawing.Size(120, 21);
			this.textWarmup.TabIndex = 14;
			this.textWarmup.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textWarmup.Validating += new System.ComponentModel.CancelEventHandler(this.ValidatePositiveOrZero);
			// 
			// labelAnalogWarmup
			// 
			this.labelAnalogWarmup.Location = new System.Drawing.Point(8, 104);
			this.labelAnalogWarmup.Name = "labelAnalogWarmup";
			this.labelAnalogWarmup.Size = new System.Drawing.Size(100, 20);
			this.labelAnalogWarmup.Text = "Warmup:";
			this.labelAnalogWarmup.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textOffset
			// 
			this.textOffset.Location = new System.Drawing.Point(112, 148);
			this.textOffset.Name = "textOffset";
			this.textOffset.Size = new System.Drawing.Size(120, 21);
			this.textOffset.TabIndex = 12;
			this.textOffset.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelOffset
			// 
			this.labelOffset.Location = new System.Drawing.Point(8, 152);
			this.labelOffset.Name = "labelOffset";
			this.labelOffset.Size = new System.Drawing.Size(100, 20);
			this.labelOffset.Text = "Offset:";
			this.labelOffset.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textSlope
			// 
			this.textSlope.Location = new System.Drawing.Point(112, 124);
			this.textSlope.Name = "textSlope";
			this.textSlope.Size = new System.Drawing.Size(120, 21);
			this.textSlope.TabIndex = 10;
			this.textSlope.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelSlope
			// 
			this.labelSlope.Location = new System.Drawing.Point(8, 128);
			this.labelSlope.Name = "labelSlope";
			this.labelSlope.Size = new System.Drawing.Size(100, 20);
			this.labelSlope.Text = "Slope:";
			this.labelSlope.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cbSensorType
			// 
			this.cbSensorType.Items.Add("Encoder");
			this.cbSensorType.Items.Add("5V");
			this.cbSensorType.Items.Add("4-20ma");
			this.cbSensorType.Items.Add("Differential");
			this.cbSensorType.Location = new System.Drawing.Point(112, 4);
			this.cbSensorType.Name = "cbSensorType";
			this.cbSensorType.Size = new System.Drawing.Size(120, 22);
			this.cbSensorType.TabIndex = 8;
			this.cbSensorType.SelectedIndexChanged += new System.EventHandler(this.OnChangeSensorType);
			// 
			// labelSensorType
			// 
			this.labelSensorType.Location = new System.Drawing.Point(8, 8);
			this.labelSensorType.Name = "labelSensorType";
			this.labelSensorType.Size = new System.Drawing.Size(100, 20);
			this.labelSensorType.Text = "Sensor type:";
			this.labelSensorType.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textAveragingTime
			// 
			this.textAveragingTime.Location = new System.Drawing.Point(112, 28);
			this.textAveragingTime.Name = "textAveragingTime";
			this.textAveragingTime.Size = new System.Drawing.Size(120, 21);
			this.textAveragingTime.TabIndex = 6;
			this.textAveragingTime.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textAveragingTime.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateAveragingTime);
			// 
			// labelAveragingTime
			// 
			this.labelAveragingTime.Location = new System.Drawing.Point(8, 32);
			this.labelAveragingTime.Name = "labelAveragingTime";
			this.labelAveragingTime.Size = new System.Drawing.Size(100, 20);
			this.labelAveragingTime.Text = "Averaging Time:";
			this.labelAveragingTime.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textSDICommand
			// 
			this.textSDICommand.Location = new System.Drawing.Point(112, 196);
			this.textSDICommand.Name = "textSDICommand";
			this.textSDICommand.Size = new System.Drawing.Size(120, 21);
			this.textSDICommand.TabIndex = 0;
			this.textSDICommand.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelSDICommand
			// 
			this.labelSDICommand.Location = new System.Drawing.Point(8, 200);
			this.labelSDICommand.Name = "labelSDICommand";
			this.labelSDICommand.Size = new System.Drawing.Size(100, 20);
			this.labelSDICommand.Text = "SDI-12 Cmd:";
			this.labelSDICommand.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textSDIParam
			// 
			this.textSDIParam.Location = new System.Drawing.Point(112, 220);
			this.textSDIParam.Name = "textSDIParam";
			this.textSDIParam.Size = new System.Drawing.Size(120, 21);
			this.textSDIParam.TabIndex = 2;
			this.textSDIParam.GotFocus += new System.EventHandler(this.OnGotFocus);
			this.textSDIParam.Validating += new System.ComponentModel.CancelEventHandler(this.ValidateSDIParam);
			// 
			// labelSDIParam
			// 
			this.labelSDIParam.Location = new System.Drawing.Point(8, 224);
			this.labelSDIParam.Name = "labelSDIParam";
			this.labelSDIParam.Size = new System.Drawing.Size(100, 20);
			this.labelSDIParam.Text = "SDI-12 Param:";
			this.labelSDIParam.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// textSDIAddress
			//
			this.textSDIAddress.Location = new System.Drawing.Point(112, 172);
			this.textSDIAddress.Name = "textSDIAddress";
			this.textSDIAddress.Size = new System.Drawing.Size(120, 21);
			this.textSDIAddress.TabIndex = 4;
			this.textSDIAddress.GotFocus += new System.EventHandler(this.OnGotFocus);
			// 
			// labelSDIAddress
			// 
			this.labelSDIAddress.Location = new System.Drawing.Point(8, 176);
			this.labelSDIAddress.Name = "labelSDIAddress";
			this.labelSDIAddress.Size = new System.Drawing.Size(100, 20);
			this.labelSDIAddress.Text = "SDI-12 Addr:";
			this.labelSDIAddress.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// SensorDlg
			// 
			this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.textSDICommand);
			this.Controls.Add(this.labelSDICommand);
			this.Controls.Add(this.textSDIParam);
			this.Controls.Add(this.labelSDIParam);
			this.Controls.Add(this.textSDIAddress);
			this.Controls.Add(this.labelSDIAddress);
			this.Controls.Add(this.textAveragingTime);
			this.Controls.Add(this.labelAveragingTime);
			this.Controls.Add(this.cbSensorType);
			this.Controls.Add(this.labelSensorType);
			this.Controls.Add(this.textSlope);
			this.Controls.Add(this.labelSlope);
			this.Controls.Add(this.textOffset);
			this.Controls.Add(this.labelOffset);
			this.Controls.Add(this.textWarmup);
			this.Controls.Add(this.labelAnalogWarmup);
			this.Controls.Add(this.cbWheelSize);
			this.Controls.Add(this.cbRotation);
			this.Controls.Add(this.labelWheelSize);
			this.Controls.Add(this.labelRotation);
			this.MaximizeBox = false;
			this.Menu = this.mainMenu1;
			this.MinimizeBox = false;
            this.Name = "SensorDlg";
			this.Text = "Configure Sensor";
			this.ResumeLayout(false);
		}
		#endregion

        /*****************************/
        public void SetContent()
        {
            bool hasAnalogOption = false;
            bool hasSdiOption = false;

            if (sdrCore.Status.AnalogOption == true)
                hasAnalogOption = true;

            // The SDI-12 choice depends only on the firmware version, not on a Status option.
            if (sdrCore.Setup.Version >= 32)
                hasSdiOption = true;

            // List order matters: "Shaft Encoder" is index 0, the six analog entries take 1 to 6
            // when present, and "SDI-12" is appended last, so its index is 1 without the analog
            // option and 7 with it.
            cbSensorType.Items.Clear();
            cbSensorType.Items.Add("Shaft Encoder");
            if (hasAnalogOption == true)
            {
                cbSensorType.Items.Add("Analog A 5V");
                cbSensorType.Items.Add("Analog 4-20ma");
                cbSensorType.Items.Add("Analog Diff C");
                cbSensorType.Items.Add("Analog B 0-5V");
                cbSensorType.Items.Add("Analog Diff D");
                cbSensorType.Items.Add("Analog Diff E");
            }
            if (hasSdiOption == true)
                cbSensorType.Items.Add("SDI-12");

            if (this.sensor == 1)
            {
                // Without the analog option the list holds only the encoder and SDI-12, so a
                // stored SDI-12 type is shown at index 1. Otherwise the enum value is used
                // directly as the index, which relies on the enum order matching the list order
                // built above.
                if ((sdrCore.Setup.SensorType == ESensorTypes.SDI12) && (hasAnalogOption == false))
                    cbSensorType.SelectedIndex = 1;
                else
                    cbSensorType.SelectedIndex = (int)sdrCore.Setup.SensorType;
            }
            else
            {
                if ((sdrCore.Setup.SensorType2 == ESensorTypes.SDI12) && (hasAnalogOption == false))
                    cbSensorType.SelectedIndex = 1;
                else
                    cbSensorType.SelectedIndex = (int)sdrCore.Setup.SensorType2;
            }

            // The type list is only editable when it holds more than the encoder entry.
            if ((hasAnalogOption == true) || (hasSdiOption == true))
                cbSensorType.Enabled = true;
            else
                cbSensorType.Enabled = false;

            // Called directly so the field states and currentType follow the selection just made.
            EnableDisableFields();

            if (this.sensor == 1)
            {
                textAveragingTime.Text = sdrCore.Setup.SensorAveragingTime.ToString();
                // Rotation is chosen by matching the enum's name against the item strings, unlike
                // wheel size, which uses the enum value as an index.
                cbRotation.Text = sdrCore.Setup.RotationDirection.ToString();
                cbWheelSize.SelectedIndex = (int)sdrCore.Setup.WheelSize;
                textWarmup.Text = sdrCore.Setup.AnalogWarmup.ToString();
                textSlope.Text = sdrCore.Setup.Slope.ToString();
                textOffset.Text = sdrCore.Setup.Offset.ToString();
                textSDIAddress.Text = sdrCore.Setup.SDISensorAddress.ToString();
                textSDICommand.Text = sdrCore.Setup.SDISensorCommand;
                textSDIParam.Text = sdrCore.Setup.SDISensorParam.ToString();
            }
            else
            {
                textAveragingTime.Text = sdrCore.Setup.SensorAveragingTime2.ToString();
                cbRotation.Text = sdrCore.Setup.RotationDirection2.ToString();
                cbWheelSize.SelectedIndex = (int)sdrCore.Setup.WheelSize2;
                textWarmup.Text = sdrCore.Setup.AnalogWarmup2.ToString();
                textSlope.Text = sdrCore.Setup.Slope2.ToString();
                textOffset.Text = sdrCore.Setup.Offset2.ToString();
                textSDIAddress.Text = sdrCore.Setup.SDISensorAddress2.ToString();
                textSDICommand.Text = sdrCore.Setup.SDISensorCommand2;
                textSDIParam.Text = sdrCore.Setup.SDISensorParam2.ToString();
            }
        }

		/*****************************/
		private void EnableDisableFields()
		{
            // The choice is made from the displayed item text rather than the index, because the
            // SDI-12 position shifts with the analog option. For example, "SDI-12" at index 1
            // still maps to ESensorTypes.SDI12.
            if (cbSensorType.Text == "Shaft Encoder")
            {
                currentType = ESensorTypes.Encoder;
                cbRotation.Enabled = true;
                cbWheelSize.Enabled = true;
                textSlope.Enabled = false;
                textOffset.Enabled = false;
                textWarmup.Enabled = false;

                textSDIAddress.Enabled = false;
                textSDICommand.Enabled = false;
                textSDIParam.Enabled = false;
            }
            else if (cbSensorType.Text == "SDI-12")
            {
                currentType = ESensorTypes.SDI12;
                cbRotation.Enabled = false;
                cbWheelSize.Enabled = false;
                textSlope.Enabled = false;
                textOffset.Enabled = false;
                textWarmup.Enabled = false;

                textSDIAddress.Enabled = true;
                textSDICommand.Enabled = true;
                textSDIParam.Enabled = true;
            }
            else
            {
                // The analog items sit at indices 1 to 6, so their index is cast straight to the
                // sensor type.
                currentType = (ESensorTypes)cbSensorType.SelectedIndex;
                cbRotation.Enabled = false;
                cbWheelSize.Enabled = false;
                textSlope.Enabled = true;
                textOffset.Enabled = true;
                textWarmup.Enabled = true;

                textSDIAddress.Enabled = false;
                textSDICommand.Enabled = false;
                textSDIParam.Enabled = false;
            }

            // Averaging time is editable on firmware version 32 or later, whatever the sensor
            // type.
            if (sdrCore.Setup.Version >= 32)
                textAveragingTime.Enabled = true;
            else
                textAveragingTime.Enabled = false;

		}

		/*****************************/
		private void OnChangeSensorType(object sender, System.EventArgs e)
		{
			// Runs on every SelectedIndexChanged of the type list, including changes caused by
			// setting SelectedIndex in SetContent.
			EnableDisableFields();		
		}

		/*****************************/
		public bool Changed()
		{
            // Returns true as soon as any control differs from the stored setup for this sensor.
            // The || chain stops at the first difference, so later fields are not parsed once one
            // differs.
            bool changed = false;

            try
            {
                if (sensor == 1)
                {
                    // Text boxes are parsed with Convert, so an empty or non-numeric entry such as
                    // "abc" in the warmup box throws and is caught below.
                    if( (currentType != sdrCore.Setup.SensorType) ||
                        (Convert.ToInt32(textAveragingTime.Text) != sdrCore.Setup.SensorAveragingTime) ||
                        (cbRotation.SelectedIndex != (int)sdrCore.Setup.RotationDirection) ||
                        (cbWheelSize.SelectedIndex != (int)sdrCore.Setup.WheelSize) ||
                        (Convert.ToInt32(textWarmup.Text) != sdrCore.Setup.AnalogWarmup) ||
                        (Convert.ToSingle(textSlope.Text) != sdrCore.Setup.Slope) ||
                        (Convert.ToSingle(textOffset.Text) != sdrCore.Setup.Offset)  ||
                        (textSDIAddress.Text != sdrCore.Setup.SDISensorAddress.ToString()) ||
                        (textSDICommand.Text != sdrCore.Setup.SDISensorCommand) ||
                        (Convert.ToInt32(textSDIParam.Text) != sdrCore.Setup.SDISensorParam))
                    {
                        changed = true;
                    }
                }
                else
                {
                    if ((currentType != sdrCore.Setup.SensorType2) ||
                        (Convert.ToInt32(textAveragingTime.Text) != sdrCore.Setup.SensorAveragingTime2) ||
                        (cbRotation.SelectedIndex != (int)sdrCore.Setup.RotationDirection2) ||
                        (cbWheelSize.SelectedIndex != (int)sdrCore.Setup.WheelSize2) ||
                        (Convert.ToInt32(textWarmup.Text) != sdrCore.Setup.AnalogWarmup2) ||
                        (Convert.ToSingle(textSlope.Text) != sdrCore.Setup.Slope2) ||
                        (Convert.ToSingle(textOffset.Text) != sdrCore.Setup.Offset2)  ||
                        (textSDIAddress.Text != sdrCore.Setup.SDISensorAddress2.ToString()) ||
                        (textSDICommand.Text != sdrCore.Setup.SDISensorCommand2) ||
                        (Convert.ToInt32(textSDIParam.Text) != sdrCore.Setup.SDISensorParam2))
                    {
                        changed = true;
                    }
                }
            }
            catch
            {
                // Any conversion failure is reported as a change rather than as an error.
                changed = true;
            }

            return changed;
		}

        /*****************************/
        private void ValidateSDIParam(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // val starts at -1 so a failed parse also fails the range check below, giving one
            // message for both cases. For example, "25" and "x" both cancel.
            int val = -1;
            e.Cancel = false;

            // The text "Disconnected" is accepted as it is and skips validation.
            if (textSDIParam.Text == "Disconnected")
                return;

            try
            {
                val = Convert.ToInt32(textSDIParam.Text);
            }
            catch 
            {
                // Setting Cancel keeps the focus in the box until the value is corrected.
                e.Cancel = true;
            }

            if( val< 1 || val > 20)
                e.Cancel = true;

            if (e.Cancel == true)
            {
                MessageBox.Show("SDI Parameter must be between 1 and 20, inclusive. ", "SDRComm");
            }

            return;
        }

        /*****************************/
        private void ValidateAveragingTime(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // As in ValidateSDIParam, a failed parse leaves val at -1, which the range checks
            // below turn into the message.
            int val = -1;
            e.Cancel = false;

            if (textAveragingTime.Text == "Disconnected")
                return;

            try
            {
                val = Convert.ToInt32(textAveragingTime.Text);
            }
            catch 
            {
                e.Cancel = true;
            }

            // make sure the input is between the allowable range for the
            // shaft encoder sensor types, 0-15
            if (this.currentType == ESensorTypes.Encoder)
            {
                if (((val < 0) || (val > 15)))
                {
                    e.Cancel = true;
                    MessageBox.Show("Averaging time must be between 0 and 15, inclusive. ",
                        "SDRComm");
                }
            }
            else
            {
                // Every non-encoder type, analog or SDI-12, accepts 0 to 900. The limit follows
                // currentType, so switching the type changes which limit the next validation
                // applies.
                if( val< 0 || val > 900)
                {
                    e.Cancel = true;
                    MessageBox.Show("Averaging time must be between 0 and 900, inclusive. ",
                        "SDRComm");
                }
            }

            return;
        }

        /*****************************/
        private void ValidatePositiveOrZero(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Attached to the warmup box. The sender cast lets the same check serve any TextBox it
            // is attached to. Values are parsed as float, so "2.5" passes and "-0.1" fails.
            float val = -1;
            e.Cancel = false;

            TextBox textControl = (TextBox)sender;

            if (textControl.Text == "Disconnected")
                return;

            try
            {
                val = Convert.ToSingle(textControl.Text);
            }
            catch 
            {
                e.Cancel = true;
            }
 
           if (val < 0)
               e.Cancel = true;

           if (e.Cancel == true)
           {
               MessageBox.Show("Value must be greater than or equal to 0. ",
                   "SDRComm");
           }

           return;
        }

        //***********************************************************************
        private void OnGotFocus(object sender, System.EventArgs e)
        {
			// Shared by every text box to bring up the soft input panel when the box gains focus;
			// nothing here turns the panel off again.
			inputPanel.Enabled = true;
        }
	}	
}
