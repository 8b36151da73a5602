// Stand-in for Prism 4's module catalog types (Microsoft.Practices.Prism.Modularity), written from
// their callers in this repository: IModule, ModuleInfo, IModuleCatalog, ModuleCatalog and
// ModuleDependencyAttribute. The catalog keeps the modules in the order they are added. As with
// Prism's AddModule(Type), a [ModuleDependency] attribute on a module class is not read.
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Modularity
{
    /// <summary>
    /// A module: registers its types and views when initialized.
    /// </summary>
    public interface IModule
    {
        /// <summary>
        /// Called once, after the module is built through the container.
        /// </summary>
        void Initialize();
    }

    /// <summary>
    /// A catalog entry: the module's name and type.
    /// </summary>
    public class ModuleInfo
    {
        public ModuleInfo(string moduleName, Type moduleType)
        {
            ModuleName = moduleName;
            ModuleType = moduleType;
        }

        public string ModuleName { get; private set; }

        public Type ModuleType { get; private set; }

        /// <summary>
        /// Set once the module manager has initialized the module.
        /// </summary>
        public bool IsInitialized { get; set; }
    }

    /// <summary>
    /// The modules of the application, in the order they are initialized.
    /// </summary>
    public interface IModuleCatalog
    {
        IEnumerable<ModuleInfo> Modules { get; }
    }

    /// <summary>
    /// Catalog filled in code.
    /// </summary>
    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<ModuleInfo> modules = new List<ModuleInfo>();

        public IEnumerable<ModuleInfo> Modules
        {
            get { return modules; }
        }

        /// <summary>
        /// Adds the module <paramref name="moduleType"/>, named by its type name.
        /// </summary>
        public ModuleCatalog AddModule(Type moduleType)
        {
            if (!typeof(IModule).IsAssignableFrom(moduleType))
                throw new ArgumentException(moduleType.Name + " does not implement IModule.", "moduleType");
            if (modules.Exists(m => m.ModuleName == moduleType.Name))
                throw new InvalidOperationException("The catalog already contains the module " + moduleType.Name + ".");
            modules.Add(new ModuleInfo(moduleType.Name, moduleType));
            return this;
        }
    }

    /// <summary>
    /// Names a module that the marked module relies on.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class ModuleDependencyAttribute : Attribute
    {
        public ModuleDependencyAttribute(string moduleName)
        {
            ModuleName = moduleName;
        }

        public string ModuleName { get; private set; }
    }
}
