/*
 * Records a yes, no or cancel outcome in Result, then calls the inherited Finish; Cancel does
 * nothing unless AllowCancel is set.
 */
using System.Windows;
namespace VALRADOR.Expression.Interactivity
{
    public class Confirmation : Interaction
    {
        public enum ConfirmationResult
        {
            Confirmed,
            Declined,
            Canceled
        }

        /// <summary>
        /// Reads Confirmed, the enum's zero value, until something sets it.
        /// </summary>
        public ConfirmationResult Result { get; set; }
        public bool AllowCancel{get;set;}

        public void Accept()
        {
            Result = ConfirmationResult.Confirmed;
            Finish();
        }

        public void Reject()
        {
            Result = ConfirmationResult.Declined;
            Finish();
        }

        public void Cancel()
        {
            if (!AllowCancel)
                return;
            Result = ConfirmationResult.Canceled;
            Finish();
        }
    }
}
