/*
 * Moves keyboard focus to the next control once a TextBox reaches its MaxLength. While the box is
 * loaded, each TextChanged compares the text length with MaxLength and requests a Next traversal
 * when they are equal.
 */
using System.Windows.Controls;
using System.Windows.Input;


namespace VALRADOR.Expression.Behaviors
{

    ///<summary>
    ///Moves the "autofocus" (keyboard focus) after the text has reached the max length.
    ///</summary>
    public class MoveNextAfterMaxLength : BehaviorBase<TextBox>
    {
        #region constructor and destructor

        #endregion

        #region properties

        #endregion

        #region public methods

        #endregion

        #region private methods

        protected override void Initialize()
        {
            AssociatedObject.TextChanged += new TextChangedEventHandler(AssociatedObject_TextChanged);
        }

        protected override void Uninitialize()
        {
            AssociatedObject.TextChanged -= new TextChangedEventHandler(AssociatedObject_TextChanged);
        }

        #endregion

        #region events

        private void AssociatedObject_TextChanged(object sender, TextChangedEventArgs e)
        {
            // The test is for equality: with MaxLength 5, typing the fifth character or pasting
            // text that makes the length exactly 5 moves focus on.
            if (AssociatedObject.Text.Length == AssociatedObject.MaxLength)
            {
                AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
            }
        }

        #endregion
    }
}
