using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;

namespace ContentPipeline
{
    /// <summary>
    /// Packs an effect written in GLSL into MonoGame's compiled effect format (MGFX, OpenGL profile), the
    /// bytes the runtime's EffectReader hands to <c>new Effect(device, bytes, ...)</c>. HLSL can't be
    /// compiled on this build machine, so the shaders are written in GLSL directly.
    /// </summary>
    /// <remarks>
    /// The source (imported as text by EffectImporter) holds directives, then the shader bodies:
    /// <code>
    /// @technique NAME           name of the one technique (one pass)
    /// @float NAME               a float parameter, readable in the pixel shader as NAME
    /// @texture NAME             a texture parameter, sampled in the pixel shader as NAME (slots in order)
    /// @attribute NAME USAGE N   a vertex shader input (VertexElementUsage, usage index)
    /// @vertex                   the vertex shader body follows (optional: without it the pass keeps
    ///                           the vertex shader already bound, e.g. SpriteBatch's)
    /// @pixel                    the pixel shader body follows
    /// </code>
    /// Float parameters sit one per vec4 register in the pixel shader's uniform array; the vertex shader
    /// gets the uniform posFixup that MonoGame sets, as in its own translated shaders.
    /// </remarks>
    [ContentProcessor(DisplayName = "GLSL Effect - AlroZa")]
    public class GlslEffectProcessor : ContentProcessor<EffectContent, CompiledEffectContent>
    {
        #region Constants

        /// <summary>"MGFX", at the start and at the end of the effect code.</summary>
        private const int Signature = 0x5846474D;

        /// <summary>MGFX version of MonoGame 3.8.</summary>
        private const byte Version = 10;

        /// <summary>Shader profile of the OpenGL platforms.</summary>
        private const byte OpenGLProfile = 0;

        /// <summary>Name of the pixel shader's uniform array (the constant buffer).</summary>
        private const string UniformArray = "ps_uniforms_vec4";

        private const string Precision = "#ifdef GL_ES\nprecision mediump float;\nprecision mediump int;\n#endif\n";

        #endregion

        #region Processing

        /// <summary>
        /// Parses the directives and writes the MGFX bytes.
        /// </summary>
        public override CompiledEffectContent Process(EffectContent input, ContentProcessorContext context)
        {
            string technique = "Technique1";
            List<string> floats = new List<string>();
            List<string> textures = new List<string>();
            List<string[]> attributes = new List<string[]>();
            StringBuilder vertexBody = null;
            StringBuilder pixelBody = null;
            StringBuilder body = null;

            foreach (string rawLine in input.EffectCode.Replace("\r", "").Split('\n'))
            {
                string line = rawLine.Trim();
                if (!line.StartsWith("@"))
                {
                    if (body != null)
                        body.Append(rawLine).Append('\n');
                    continue;
                }
                string[] parts = line.Substring(1).Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                switch (parts[0])
                {
                    case "technique": technique = parts[1]; break;
                    case "float": floats.Add(parts[1]); break;
                    case "texture": textures.Add(parts[1]); break;
                    case "attribute": attributes.Add(parts); break;
                    case "vertex": body = vertexBody = new StringBuilder(); break;
                    case "pixel": body = pixelBody = new StringBuilder(); break;
                    default:
                        throw new InvalidContentException("Unknown directive " + line, input.Identity);
                }
            }
            if (pixelBody == null)
                throw new InvalidContentException("The effect has no @pixel shader.", input.Identity);

            byte[] effectBody = WriteEffect(technique, floats, textures, attributes, vertexBody, pixelBody);

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Signature);
                writer.Write(Version);
                writer.Write(OpenGLProfile);
                // The runtime caches effects by this key, so it must differ between effects.
                writer.Write(BitConverter.ToInt32(SHA256.HashData(effectBody), 0));
                writer.Write(effectBody);
                writer.Write(Signature);
                return new CompiledEffectContent(stream.ToArray());
            }
        }

        #endregion

        #region Writing

        /// <summary>
        /// Writes what Effect.ReadEffect reads after the header: constant buffers, shaders, parameters,
        /// techniques.
        /// </summary>
        private static byte[] WriteEffect(string technique, List<string> floats, List<string> textures,
            List<string[]> attributes, StringBuilder vertexBody, StringBuilder pixelBody)
        {
            // Parameters: the floats first, then the textures.
            StringBuilder pixel = new StringBuilder(Precision);
            if (floats.Count > 0)
                pixel.Append("uniform vec4 " + UniformArray + "[" + floats.Count + "];\n");
            for (int i = 0; i < floats.Count; i++)
                pixel.Append("#define " + floats[i] + " " + UniformArray + "[" + i + "].x\n");
            for (int i = 0; i < textures.Count; i++)
                pixel.Append("uniform sampler2D ps_s" + i + ";\n#define " + textures[i] + " ps_s" + i + "\n");
            pixel.Append(pixelBody);

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                // Constant buffers: one for the floats.
                writer.Write(floats.Count > 0 ? 1 : 0);
                if (floats.Count > 0)
                {
                    writer.Write(UniformArray);
                    writer.Write((short)(floats.Count * 16));
                    writer.Write(floats.Count);
                    for (int i = 0; i < floats.Count; i++)
                    {
                        writer.Write(i);
                        writer.Write((ushort)(i * 16));
                    }
                }

                // Shaders: the pixel shader is 0, the vertex shader (if any) 1.
                writer.Write(vertexBody != null ? 2 : 1);
                WriteShader(writer, false, pixel.ToString());
                writer.Write((byte)textures.Count);
                for (int i = 0; i < textures.Count; i++)
                {
                    writer.Write((byte)0); // SamplerType.Sampler2D
                    writer.Write((byte)i); // texture slot
                    writer.Write((byte)i); // sampler slot
                    writer.Write(false); // no sampler state of its own
                    writer.Write("ps_s" + i);
                    writer.Write((byte)(floats.Count + i)); // parameter index
                }
                writer.Write((byte)(floats.Count > 0 ? 1 : 0));
                if (floats.Count > 0)
                    writer.Write((byte)0);
                writer.Write((byte)0); // attributes

                if (vertexBody != null)
                {
                    StringBuilder vertex = new StringBuilder(Precision.Replace("mediump float", "highp float"));
                    vertex.Append("uniform vec4 posFixup;\n");
                    foreach (string[] attribute in attributes)
                        vertex.Append("attribute vec4 " + attribute[1] + ";\n");
                    vertex.Append(vertexBody);
                    WriteShader(writer, true, vertex.ToString());
                    writer.Write((byte)0); // samplers
                    writer.Write((byte)0); // constant buffers
                    writer.Write((byte)attributes.Count);
                    foreach (string[] attribute in attributes)
                    {
                        writer.Write(attribute[1]);
                        writer.Write((byte)Enum.Parse<Microsoft.Xna.Framework.Graphics.VertexElementUsage>(attribute[2]));
                        writer.Write(byte.Parse(attribute[3]));
                        writer.Write((short)0); // location, looked up at link time
                    }
                }

                // Parameters.
                writer.Write(floats.Count + textures.Count);
                foreach (string name in floats)
                {
                    WriteParameterHead(writer, 0, 3, name, 1, 1); // Scalar, Single
                    writer.Write(0f);
                }
                foreach (string name in textures)
                    WriteParameterHead(writer, 3, 7, name, 0, 0); // Object, Texture2D

                // One technique with one pass, no annotations and no render states.
                writer.Write(1);
                writer.Write(technique);
                writer.Write(0);
                writer.Write(1);
                writer.Write("P0");
                writer.Write(0);
                writer.Write(vertexBody != null ? 1 : -1);
                writer.Write(0);
                writer.Write(false);
                writer.Write(false);
                writer.Write(false);

                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes a shader's stage and GLSL text; its samplers, buffers and attributes follow.
        /// </summary>
        private static void WriteShader(BinaryWriter writer, bool isVertexShader, string glsl)
        {
            byte[] code = Encoding.ASCII.GetBytes(glsl);
            writer.Write(isVertexShader);
            writer.Write(code.Length);
            writer.Write(code);
        }

        /// <summary>
        /// Writes a parameter up to its value: class, type, name, no semantic, no annotations, size,
        /// no elements and no struct members.
        /// </summary>
        private static void WriteParameterHead(BinaryWriter writer, byte parameterClass, byte type, string name,
            byte rows, byte columns)
        {
            writer.Write(parameterClass);
            writer.Write(type);
            writer.Write(name);
            writer.Write("");
            writer.Write(0);
            writer.Write(rows);
            writer.Write(columns);
            writer.Write(0);
            writer.Write(0);
        }

        #endregion
    }
}
