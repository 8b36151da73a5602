// Stand-in for Prism 4's RegionAdapterMappings (Microsoft.Practices.Prism.Regions), written from its
// callers in this repository: which region adapter serves which control type. A control whose own
// type has no mapping is served by the mapping of its nearest base type (a CustomDockSite by the
// DockSite mapping).
using System;
using System.Collections.Generic;

namespace Microsoft.Practices.Prism.Regions
{
    /// <summary>
    /// Region adapters by control type.
    /// </summary>
    public class RegionAdapterMappings
    {
        private readonly Dictionary<Type, IRegionAdapter> mappings = new Dictionary<Type, IRegionAdapter>();

        /// <summary>
        /// Maps <paramref name="controlType"/> to <paramref name="adapter"/>; a type is mapped once.
        /// </summary>
        public void RegisterMapping(Type controlType, IRegionAdapter adapter)
        {
            if (controlType == null)
                throw new ArgumentNullException("controlType");
            if (adapter == null)
                throw new ArgumentNullException("adapter");
            if (mappings.ContainsKey(controlType))
                throw new InvalidOperationException("A region adapter is already mapped to " + controlType.Name + ".");
            mappings.Add(controlType, adapter);
        }

        /// <summary>
        /// The adapter for <paramref name="controlType"/> or its nearest mapped base type.
        /// </summary>
        public IRegionAdapter GetMapping(Type controlType)
        {
            for (Type type = controlType; type != null; type = type.BaseType)
            {
                IRegionAdapter adapter;
                if (mappings.TryGetValue(type, out adapter))
                    return adapter;
            }
            throw new KeyNotFoundException("No region adapter is mapped to " + controlType.Name + " or its base types.");
        }
    }
}
