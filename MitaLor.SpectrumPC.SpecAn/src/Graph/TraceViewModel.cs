/*
 * Wraps one Trace for display with a name, colour, visibility and selection state, raising
 * property changes plus its own events when the selection or the trace changes. Each new instance
 * takes the next colour from a shared rotating palette. A command lets the user pick another
 * colour through a dialog service obtained from the service locator. Clone copies the name, the
 * colour and the same Trace reference into a new instance.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using VALRADOR.Data;
using MitaLor.SpectrumPC.Infrastructure.Interfaces;
using MitaLor.SpectrumPC.Infrastructure.Views;
using VALRADOR.Windows.MVVM;
using CommonServiceLocator;
using System.Windows.Media;

namespace MitaLor.SpectrumPC.SpecAn.Graph
{
    public class TraceViewModel : ViewModelBase, ITraceViewModel, ICloneable
    {
        #region Constructor

        public TraceViewModel()
        {
            visible = true;
            // colorIdx is static and shared by every instance, so colours cycle across all traces
            // created: the eighth instance gets SkyBlue again.
            color = DefaultColors[colorIdx++ % DefaultColors.Length];
            SelectColorCommand = new DelegateCommand(SelectColor);
        }

        #endregion

        #region Fields

        private Trace trace;
        private System.Drawing.Color color;
        private bool visible;
        private bool selected;

        #endregion

        #region Public Properties

        public bool Selected
        {
            get { return selected; }

            set
            {
                if (selected != value)
                {
                    selected = value;
                    OnSelectedChanged(EventArgs.Empty);
                    RaisePropertyChanged(() => Selected);
                }
            }
        }

        public bool Visible
        {
            get { return visible; }

            set
            {
                if (visible != value)
                {
                    visible = value;
                    RaisePropertyChanged(() => Visible);
                }
            }
        }

        /// <summary>
        /// Name raises no property change, so a bound view does not see later renames.
        /// </summary>
        public string Name { get; set; }

        public System.Drawing.Color Color
        {
            get
            {
                return color;
            }

            set
            {
                if (color != value)
                {
                    color = value;
                    RaisePropertyChanged(() => Color);
                }
            }
        }

        public Trace Trace
        {
            get
            {
                return trace;
            }

            set
            {
                if (trace != value)
                {
                    trace = value;
                    // TraceChanged fires before the property change notification, so event
                    // subscribers see the new Trace first.
                    OnTraceChanged(EventArgs.Empty);
                    RaisePropertyChanged(() => Trace);
                }
            }
        }

        #endregion

        #region Commands

        private static System.Drawing.Color[] DefaultColors = new[]
                                                                  {
                                                                      System.Drawing.Color.SkyBlue,
                                                                      System.Drawing.Color.LightGreen,
                                                                      System.Drawing.Color.DeepPink,
                                                                      System.Drawing.Color.SandyBrown,
                                                                      System.Drawing.Color.Yellow,
                                                                      System.Drawing.Color.Red,
                                                                      System.Drawing.Color.Fuchsia
                                                                  };

        private static int colorIdx = 0;

        public System.Windows.Input.ICommand SelectColorCommand { get; private set; }

        private void SelectColor()
        {
            var dialogService = ServiceLocator.Current.GetInstance<IDialogService>();
            // System.Drawing and WPF colours are converted channel by channel in both directions.
            // Alpha is read through the property and RGB through the field, and both return the
            // same stored colour.
            var mediaColor = System.Windows.Media.Color.FromArgb(Color.A, color.R, color.G, color.B);
            
            var chosenColor = dialogService.ShowColorDialog(mediaColor);

            // A null result from the dialog leaves the colour unchanged.
            if (chosenColor != null)
            {
                Color = System.Drawing.Color.FromArgb(chosenColor.Value.A, chosenColor.Value.R, chosenColor.Value.G, chosenColor.Value.B);
            }
        }

        #endregion

        #region Event Handling

        public event EventHandler SelectedChanged = (s, e) => { };    // An empty event is assigned to the event
        public event EventHandler TraceChanged = (s, e) => { };

        protected void OnSelectedChanged(EventArgs args)
        {
            SelectedChanged(this, args);
        }

        protected void OnTraceChanged(EventArgs args)
        {
            TraceChanged(this, args);
        }

        #endregion

        #region ICloneable

        public object Clone()
        {
            // The constructor uses up a palette slot before Color is overwritten, so cloning
            // shifts the colours later traces receive. Visible and Selected are not copied, so the
            // clone starts visible and unselected. The Trace is shared rather than duplicated, and
            // setting it raises TraceChanged on an instance that has no subscribers yet.
            return new TraceViewModel()
                       {
                           Name = Name,
                           Color = Color,
                           Trace = Trace,
                        };
        }

        #endregion
    }
}
