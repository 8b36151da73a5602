using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace VALRADOR.Expression.Behaviors
{
    /// <summary>
    /// Behavior to verify that all the widgets do not contain any error before closing a window
    /// 
    ///<!--  -->
    ///<!--     <dialog:DialogHost> -->
    ///<!--          <i:Interaction.Behaviors> -->
    ///<!--              <behaviors:ValidateOnClosing/> -->
    ///<!--          </i:Interaction.Behaviors> -->
    ///<!--         <dialog:DialogHost.CommandBindings> -->
    ///<!--              <CommandBinding Command="Save" Executed="SaveExecuted" CanExecute="SaveCanExecute"/> -->
    ///<!--         </dialog:DialogHost.CommandBindings> -->
    ///<!--        <TextBox Text="{Binding SomeText, Validation.ErrorTemplate="{StaticResource ValidationText}}"/> -->
    ///<!--    </dialog:DialogHost> -->
    ///<!--     -->
    /// </summary>
    public class ValidateOnClosing : BehaviorBase<Window>
    {
        /// <summary>
        /// Gets or sets a value indicating whether [force binding update].
        /// </summary>
        /// <value><c>true</c> if [force binding update]; otherwise, <c>false</c>.</value>
        public bool ForceBindingUpdate
        {
            get;
            set;
        }
        protected override void Initialize()
        {
            AssociatedObject.Closing += OnAssociatedObjectClosing;
        }

        protected override void Uninitialize()
        {
            AssociatedObject.Closing -= OnAssociatedObjectClosing;
        }

        /// <summary>
        /// The handler is attached only to AssociatedObject, which is a Window.
        /// </summary>
        private void OnAssociatedObjectClosing(object o, CancelEventArgs e)
        {
            var window = o as Window;
            // Pushes pending target values to their sources so that validation runs on them before
            // the check. An example is a focused TextBox whose binding updates on LostFocus.
            if (ForceBindingUpdate)
            {
                UpdateAllBindingSources(window);
            }
            // Only a DialogResult of true is checked. Closing with false or null is always
            // allowed, even when errors are present.
            if (window.DialogResult.GetValueOrDefault() && !IsValid(window))
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Check if all the widget are valid
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private bool IsValid(DependencyObject obj)
        {
            // The dependency object is valid if it has no errors and all
            // of its children (that are dependency objects) are error-free.
            return !Validation.GetHasError(obj) && LogicalTreeHelper.GetChildren(obj).OfType<DependencyObject>().All(child => IsValid(child));
        }

        /// <summary>
        /// Update all the widget bound value
        /// </summary>
        /// <param name="obj"></param>
        private void UpdateAllBindingSources(DependencyObject obj)
        {
            foreach (var binding in GetAllBindings(obj))
            {
                binding.UpdateSource();
            }
        }

        /// <summary>
        /// Return all the binding
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        private IEnumerable<BindingExpression> GetAllBindings(DependencyObject obj)
        {
            // Walks the visual tree depth-first with an explicit stack instead of recursion.
            // Results are yielded lazily as the walk proceeds. Validity is checked on the logical
            // tree, but bindings are collected from the visual tree.
            var stack = new Stack<DependencyObject>();
            stack.Push(obj);

            while (stack.Count > 0)
            {
                DependencyObject instance = stack.Pop();

                // Only locally set values are enumerated.
                var localEnum = instance.GetLocalValueEnumerator();
                while (localEnum.MoveNext())
                {
                    if (!BindingOperations.IsDataBound(instance, localEnum.Current.Property))
                        continue;

                    // IsDataBound is also true for MultiBinding and PriorityBinding expressions.
                    // Those fail the cast and are skipped.
                    var be = localEnum.Current.Value as BindingExpression;
                    if (be != null) yield return be;
                }

                int count = VisualTreeHelper.GetChildrenCount(instance);
                for (int i = 0; i < count; i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(instance, i);
                    // Children that are not FrameworkElements are not pushed, so nothing beneath
                    // them is searched.
                    if (child is FrameworkElement) stack.Push(child);
                }
            }
        }
    }
}
