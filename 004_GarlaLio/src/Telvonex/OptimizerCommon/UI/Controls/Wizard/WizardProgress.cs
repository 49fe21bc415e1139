/*
 * Draws a horizontal row of step icons joined by thin lines, one icon per wizard step, and
 * recolors them to show where the wizard is. Init builds the row once from the step list and
 * places each icon directly before its connecting line in the panel's controls. SetProgress then
 * reads each step's IsActive flag and colors the icons and lines before, at and after the active
 * step. SetProgress depends on Init having run, since stepIcons is only created there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telvonex.OptimizerCommon.Util;
using Telvonex.OptimizerCommon.UI.Util;

namespace Telvonex.OptimizerCommon.UI.Controls.Wizard
{
    internal partial class WizardProgress : UserControl
    {

        private List<WizardStep> steps;


        /// <summary>
        /// Maps each icon to its step so SetProgress can read that step's state and images.
        /// </summary>
        private Dictionary<PictureBox, WizardStep> stepIcons;


        public WizardProgress()
        {
            InitializeComponent();
        }


        public bool ShowLabel { get; set; }


        public void SetProgress()
        {
            // Set icons for done steps
            var isDone = false;
            foreach (var keyValue in stepIcons)
            {
                // Set color for the icon
                if(keyValue.Value.IsActive)
                {
                    keyValue.Key.Image = ImageManipulator.Colorize(keyValue.Value.ActiveStepIcon, BrandColors.Blue4);
                    isDone = true;
                }
                else
                {
                    keyValue.Key.Image = ImageManipulator.Colorize(keyValue.Value.StepIcon, isDone ? BrandColors.Grey3 : BrandColors.Blue5);
                }


                // Set color for line to the next step
                if (keyValue.Value != steps.Last())
                {
                    // Init adds each line right after its icon, so the next control index holds
                    // that icon's line.
                    var lineIndex = MainLayoutPanel.Controls.IndexOf(keyValue.Key) + 1;
                    MainLayoutPanel.Controls[lineIndex].BackColor = isDone ? BrandColors.Grey3 : BrandColors.Blue5;
                }
            }
        }


        public void Init(List<WizardStep> incomingSteps)
        {
            steps = incomingSteps;
            stepIcons = new Dictionary<PictureBox, WizardStep>();
            MainLayoutPanel.ColumnStyles.Clear();
            if (steps.Count >= 2)
            {
                // n icons plus n-1 lines, e.g. 5 steps give 9 columns; with fewer than 2 steps the
                // designed column count is kept.
                MainLayoutPanel.ColumnCount = steps.Count + (steps.Count - 1);
            }
            foreach (var step in steps)
            {
                // Add step icon to panel
                var stepIcon = new PictureBox
                {
                    Margin = new Padding(0),
                    SizeMode = PictureBoxSizeMode.Zoom,
                    Anchor = AnchorStyles.Right | AnchorStyles.Left,
                    Size = new Size(20, 20),
                    Image = step.StepIcon
                };
                stepIcons.Add(stepIcon, step);
                MainLayoutPanel.Controls.Add(stepIcon);
                // Icons size to their content, while each line gets an equal percent share, so the
                // lines split the leftover width evenly.
                MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));

                // Add line between step icone to next icon
                if (step != steps.Last())
                {
                    // The last step gets no trailing line, which matches the n-1 line columns.
                    var connectingLine = new Panel
                    {
                        Margin = new Padding(3, 0, 3, 0),
                        BackColor = BrandColors.Grey3,
                        Anchor = AnchorStyles.Right | AnchorStyles.Left,
                        Height = 2
                    };
                    MainLayoutPanel.Controls.Add(connectingLine);
                    MainLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 1));
                }
            }
        }
    }
}
