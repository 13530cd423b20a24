#region Using directives

using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Effects;

#endregion

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
  /// <summary>
  /// A UI framework wrapper for Pixel Shader 2.0 shader effects, including Pixel Shader 3.0 support when available.
  /// </summary>
  public abstract class UIBaseShaderEffect: ShaderEffect
  {
    #region Public fields

    /// <summary>
    /// The dependency property for <see cref="Input" />.
    /// </summary>
    public static readonly DependencyProperty InputProperty =
      RegisterPixelShaderSamplerProperty("Input", typeof(UIBaseShaderEffect), 0);

    #endregion


    #region Internal properties

    // ReSharper disable once MemberCanBePrivate.Global
    internal static bool IsAnimationEnabled { get; set; } = true;

    #endregion


    #region Public properties

    /// <summary>
    /// Gets or sets the input brush of the the Shader Effect.
    /// </summary>
    /// <remarks>In most cases this brush is the content. If you use the <see cref="VisualBrush" />, make sure that <see cref="VisualBrush.Stretch" /> is set to <see cref="Stretch.None" />.</remarks>
    public Brush Input 
    {
      get => (Brush)GetValue(InputProperty);
      set => SetValue(InputProperty, value);
    } /* Input */

    #endregion


    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="UIBaseShaderEffect" /> class.
    /// </summary>
    /// <param name="ps2EmbeddedResourceName">The file name of embedded Pixel Shader 2.0 resource name.</param>
    /// <param name="ps3EmbeddedResourceName">The file name of embedded Pixel Shader 3.0 resource name.</param>
    protected UIBaseShaderEffect(string ps2EmbeddedResourceName, string ps3EmbeddedResourceName = null)
    {
      Stream StreamOfShader;

      // The high word of RenderCapability.Tier holds the rendering tier. Pixel Shader 3.0 is used
      // only on tier 2 and only with a non-blank PS3 name. A missing PS3 resource throws instead
      // of falling back to PS2.
      if (!string.IsNullOrWhiteSpace(ps3EmbeddedResourceName) && (RenderCapability.Tier >> 16) >= 2)
      {
        // Resources are looked up in the assembly that contains this class, not in the assembly of
        // a derived effect. They must be given by their full manifest names.
        StreamOfShader = Assembly.GetExecutingAssembly().GetManifestResourceStream(ps3EmbeddedResourceName);
        if (StreamOfShader == null)
        {
          throw new Exception("Compiled pixel shader '" + ps3EmbeddedResourceName + "' can not be found.");
        }
      }
      else
      {
        StreamOfShader = Assembly.GetExecutingAssembly().GetManifestResourceStream(ps2EmbeddedResourceName);
        if (StreamOfShader == null)
        {
          throw new Exception("Compiled pixel shader '" + ps2EmbeddedResourceName + "' can not be found.");
        }
      }

      PixelShader pixelShader = new PixelShader();
      pixelShader.SetStreamSource(StreamOfShader);
      PixelShader = pixelShader;
      // Pushes the current Input value to sampler register 0 of the newly assigned shader.
      UpdateShaderValue(InputProperty);
    } /* UIBaseShaderEffect */

    #endregion

  } /* UIBaseShaderEffect */
} /* Zenlelio.WELVIREL.UI.Windows.Controls */
