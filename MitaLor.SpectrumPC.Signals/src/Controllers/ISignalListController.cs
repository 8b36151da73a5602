namespace MitaLor.SpectrumPC.Signals.Controllers
{
	using VALRADOR.Data;
	using Microsoft.Practices.Prism.Events;
	using Microsoft.Practices.Prism.Regions;

	/// <summary>
	/// Coordinates View and ViewModel for signal lists
	/// </summary>
	public interface ISignalListController
	{
		/// <summary>
		/// Opens and displays a signal list in a report viewer
		/// </summary>
		/// <param name="list">The list with signal entries to be displayed</param>
        void OpenSignalList(SignalCollection list);
	}
}
