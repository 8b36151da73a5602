namespace VALRADOR.Data
{
  /// <summary>
  /// A signal list, in the order of its file.
  /// </summary>
  public class SignalCollection : System.Collections.ObjectModel.Collection<Signal>
  {
  }
}
