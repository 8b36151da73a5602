/*
 * Code-behind for a user control that shows three frequency readings: the span, the mouse position
 * and the cursor position. Each property setter stores its value and at once rewrites its text
 * block through FrequencyStringConverter.Convert, so the text changes only through these setters.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using MitaLor.SpectrumPC.Infrastructure.Converters;

namespace MitaLor.SpectrumPC.Infrastructure.Controls
{
    /// <summary>
    /// Interaction logic for GraphSpanIndicator.xaml
    /// </summary>
    public partial class GraphSpanIndicator : UserControl
    {
        public GraphSpanIndicator()
        {
            // Fields, not properties, are assigned here because the setters write to the text
            // blocks, which exist only after InitializeComponent.
            this.span = 0;
            this.mousePos = 0;
            this.cursorPos = 0;
            InitializeComponent();
        }

        protected double span;
        public double Span
        {
            get
            {
                return this.span;
            }
            set
            {
                this.span = value;
                this.lblSpan.Text = "Span: " + FrequencyStringConverter.Convert(this.span);
            }
        }

        protected double mousePos;
        public double MousePos
        {
            get
            {
                return mousePos;
            }
            set
            {
                mousePos = value;
                this.lblMouse.Text = "Mouse: " + FrequencyStringConverter.Convert(this.mousePos);
            }
        }

        protected double cursorPos;
        public double CursorPos
        {
            get
            {
                return cursorPos;
            }
            set
            {
                this.cursorPos = value;
                // Unlike Span and MousePos, the cursor text has no label prefix, so 1500 shows as
                // "1.500 kHz".
                this.lblCursor.Text = FrequencyStringConverter.Convert(this.cursorPos);
            }
        }
    }
}
