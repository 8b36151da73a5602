/*
 * Supplies a fixed tree of location nodes for a view to bind to and records whether that view is
 * active. The constructor builds the tree: three top-level nodes, with two child nodes under the
 * first. Setting IsActive stores the value and then raises IsActiveChanged.
 */
using System;
using System.Collections.ObjectModel;
using VALRADOR.Data;
using Microsoft.Practices.Prism;
using MitaLor.SpectrumPC.Sites.Services;

namespace MitaLor.SpectrumPC.Sites.Views
{
    public class LocationsViewModel : IActiveAware
    {
        private bool _IsActive;

        public LocationsViewModel(ISiteProject siteProject)
        {
            Locations = new ObservableCollection<LocationNode>();
            LocationNode nodeA = new LocationNode(new Location("Location A"));
            LocationNode nodeA1 = new LocationNode(new Location("Location A1"));
            LocationNode nodeA2 = new LocationNode(new Location("Location A2"));
            LocationNode nodeB = new LocationNode(new Location("Location B"));
            LocationNode nodeC = new LocationNode(new Location("Location C"));
            // Nesting A1 and A2 under A gives two levels: A (holding A1 and A2), followed by B and
            // C at the top.
            nodeA.Children.Add(nodeA1);
            nodeA.Children.Add(nodeA2);
            Locations.Add(nodeA);
            Locations.Add(nodeB);
            Locations.Add(nodeC);

        }

        /// <summary>
        /// As an ObservableCollection, it notifies bound views when nodes are added or removed
        /// later.
        /// </summary>
        public ObservableCollection<LocationNode> Locations { get; private set; }

        public bool IsActive
        {
            get
            {
                return this._IsActive;
            }
            set
            {
                _IsActive = value;
                // The event fires on every set, even when the value is unchanged; the empty
                // default handler lets it run with no subscribers.
                IsActiveChanged(this, EventArgs.Empty);
            }
        }
        public event System.EventHandler IsActiveChanged = (o, p) => { };
    }
}
