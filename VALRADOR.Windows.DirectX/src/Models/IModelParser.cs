/*
 * Parses model text from a reader into an Array shaped by the given vertex format.
 */
using System;
using System.IO;
using SlimDX.Direct3D9;

namespace VALRADOR.Windows.DirectX.Models
{
    public interface IModelParser
    {
        Array ParseModel(VertexFormat format, TextReader reader);
    }
}
