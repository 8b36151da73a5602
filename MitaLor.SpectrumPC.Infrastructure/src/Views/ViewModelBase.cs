using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace MitaLor.SpectrumPC.Infrastructure.Views
{
    /// <summary>
    /// Base of the view models: property change notification by expression, and the Removed event
    /// of <see cref="MitaLor.SpectrumPC.Infrastructure.Interfaces.IRemovable"/>.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised by <see cref="Remove"/> when the view showing this view model has been closed.
        /// </summary>
        public event EventHandler Removed;

        /// <summary>
        /// Raises PropertyChanged with the name of the property in the expression, e.g.
        /// RaisePropertyChanged(() => Title) raises it for "Title".
        /// </summary>
        protected void RaisePropertyChanged<T>(Expression<Func<T>> propertyExpression)
        {
            string propertyName = ((MemberExpression)propertyExpression.Body).Member.Name;
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Tells the view model that its view has been closed: raises Removed.
        /// </summary>
        public void Remove()
        {
            EventHandler handler = Removed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
