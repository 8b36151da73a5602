/*
 * Keeps a list of adornments and its owning graph in step. Every insert, replacement, removal or
 * clear also sets or clears the adornment's Graph and registers or unregisters it with the graph
 * given at construction. Adding an adornment whose Graph is already set throws.
 */
using System;
using System.Collections.ObjectModel;

namespace VALRADOR.Windows.DirectX.Graph {
    public class GraphAdornmentCollection : Collection<GraphAdornment> {
        protected D3DGraph graph;

        internal GraphAdornmentCollection(D3DGraph graph) {
            if(graph == null) {
                throw new ArgumentNullException();
            }
            this.graph = graph;
        }

        protected override void InsertItem(int index, GraphAdornment item) {
            // The ownership check comes before base.InsertItem, so a rejected adornment leaves the
            // list unchanged.
            if(item.Graph != null) {
                throw new ArgumentException("Adornment already belongs to a graph");
            }

            base.InsertItem(index, item);
            item.Graph = graph;
            graph.AddAdornment(item);
        }

        protected override void RemoveItem(int index) {
            GraphAdornment item = base[index];
            base.RemoveItem(index);
            graph.RemoveAdornment(item);
            // Graph is cleared only after the graph is told, the reverse of the insert order.
            item.Graph = null;
        }

        protected override void SetItem(int index, GraphAdornment item) {
            // Replacing is a removal of the old item and an insert of the new one.
            if(item.Graph != null) {
                throw new ArgumentException("Adornment already belongs to a graph");
            }

            GraphAdornment old = base[index];
            base.SetItem(index, item);
            graph.RemoveAdornment(old);
            old.Graph = null;
            item.Graph = graph;
            graph.AddAdornment(item);
        }

        protected override void ClearItems() {
            // Each item is detached before base.ClearItems empties the list, because afterwards
            // Items no longer holds them.
            foreach(GraphAdornment adornment in this.Items) {
                graph.RemoveAdornment(adornment);
                adornment.Graph = null;
            }
            base.ClearItems();
        }
    }
}
