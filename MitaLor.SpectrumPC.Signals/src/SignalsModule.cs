namespace MitaLor.SpectrumPC.Signals
{
	using VALRADOR.Data;
	using System.Windows;
	using MitaLor.SpectrumPC.Signals.Controllers;
	using Microsoft.Practices.Prism.Modularity;
	using Unity;
	using Unity.Lifetime;

	/// <summary>
	/// Provides the module features
	/// </summary>
	public class SignalsModule : IModule
	{
		/// <summary>
		/// Prism - Unity Container 
		/// </summary>
		private IUnityContainer container;

		/// <summary>
		/// The container is supplied by Unity when Prism constructs the module.
		/// </summary>
		public SignalsModule(IUnityContainer container)
		{
			this.container = container;
		}

        /// <summary>
        /// Includes the leading dot.
        /// </summary>
        internal const string SignalFileExtension = ".sigx";

		#region IModule Members

		/// <summary>
		/// Registers the signal list controller as a singleton and creates its instance.
		/// </summary>
		public void Initialize()
		{
            // ContainerControlledLifetimeManager keeps one instance for the container's lifetime,
            // so every resolve returns the same controller.
            container.RegisterType<ISignalListController, SignalListController>(new ContainerControlledLifetimeManager());

            // Resolving right after registration creates the one shared controller while the
            // module loads, before any caller asks for it, so it exists from startup.
            container.Resolve<ISignalListController>();
		}
		#endregion
	}
}
