using System.Text.Json.Serialization;

namespace GarneTo.Core;

/// <summary>
/// Camada cosmética sobre o preset escolhido: cada campo nulo mantém o valor do tema.
/// O preset continua sendo a referência; a customização é a camada por cima que os
/// controles do Settings movem.
/// </summary>
public sealed class ThemeCustomization
{
    // Limites dos controles.
    public const double MaxBorderWidth = 4.0;
    /// <summary>
    /// These limits are not enforced here; Customized only raises BorderWidth to a floor of 0.5
    /// when the border is shown, e.g. 0.2 becomes 0.5, while 6.0 passes through unchanged.
    /// </summary>
    public const double MaxCornerRadiusScale = 0.6;

    /// <summary>Topo (ou a cor sólida) da textura, hex "#RRGGBB".</summary>
    public string TopHex { get; set; }
    /// <summary>Base do gradiente; só vigora em temas de gradiente.</summary>
    public string BottomHex { get; set; }
    /// <summary>Opacidade da camada de vidro/gradiente, 0..1.</summary>
    public double? Opacity { get; set; }
    /// <summary>
    /// True forces the border on even for presets without one; false blanks BorderHex and zeroes
    /// BorderWidth in the effective theme.
    /// </summary>
    public bool? ShowsBorder { get; set; }
    public string BorderHex { get; set; }
    /// <summary>
    /// Ignored when the border ends up hidden, because the effective width is then 0.
    /// </summary>
    public double? BorderWidth { get; set; }
    public bool? ShowsGlow { get; set; }
    public string GlowHex { get; set; }
    /// <summary>Raio do canto relativo ao preset.</summary>
    public double? CornerRadiusScale { get; set; }
    /// <summary>
    /// Null keeps the preset's own reflection setting.
    /// </summary>
    public bool? ShowsReflections { get; set; }
    /// <summary>Cor do separador, hex.</summary>
    public string SeparatorHex { get; set; }

    // Embellishments of the current seasonal preset (null ⇒ the theme's default). Turning one off
    // clears only that part of the decoration; turning it on leaves the decoration as authored.
    public bool? ShowsSnowfall { get; set; }
    /// <summary>
    /// False removes the decoration's edge cover; true or null keeps it as authored.
    /// </summary>
    public bool? ShowsSnowCap { get; set; }
    /// <summary>
    /// False empties the decoration's light list; it has no effect on themes without a decoration.
    /// </summary>
    public bool? ShowsLights { get; set; }

    /// <summary>
    /// IsEmpty is derived from the other properties, so it is not serialized. Any new nullable
    /// field must be added here, or a customization setting only that field would be treated as
    /// empty and ignored.
    /// </summary>
    [JsonIgnore]
    public bool IsEmpty =>
        TopHex is null && BottomHex is null && Opacity is null &&
        ShowsBorder is null && BorderHex is null && BorderWidth is null &&
        ShowsGlow is null && GlowHex is null && CornerRadiusScale is null &&
        ShowsReflections is null && SeparatorHex is null &&
        ShowsSnowfall is null && ShowsSnowCap is null && ShowsLights is null;
}
