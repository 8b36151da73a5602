/*
 * Declares an empty class with no members and no base behavior.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
namespace VALRADOR.Expression.Behaviors
{
    public class EventDelayBehavior
    {

    }

}
