namespace GarneTo.Core;

/// <summary>
/// Catálogo de temas do bar — presets regulares (Native, Liquid Glass, gradientes etc.) e sazonais.
/// A aparência vem do material do fundo (<see cref="ThemeBackground"/>) somado à opacidade,
/// à borda, ao brilho e aos acentos de cada tema.
/// </summary>
public static class BarThemes
{
    public const string DefaultId = "native";

    /// <summary>
    /// Unknown ids, including a null id, fall back to the first regular theme, so a stale saved id
    /// still yields a paintable theme. Regular ids are matched before seasonal ones.
    /// </summary>
    public static BarTheme Named(string id) =>
        Regular.Concat(Seasonal).FirstOrDefault(t => t.Id == id) ?? Regular[0];

    /// <summary>
    /// Aplica a <see cref="ThemeCustomization"/> sobre um tema preset, devolvendo o tema
    /// efetivo que o renderer pinta. Cada campo nulo (ou vazio) mantém o valor do preset —
    /// assim "Default" reconstitui o look do catálogo. O preset continua sendo a referência:
    /// o caller guarda só a customização e usa esta projeção na pintura. Pura (sem estado).
    /// </summary>
    public static BarTheme Customized(BarTheme theme, ThemeCustomization custom)
    {
        // A null or all-null customization returns the preset instance itself, not a copy, so
        // callers can compare by reference to detect "no customization".
        if (custom is null || custom.IsEmpty) return theme;

        // Borda/brilho desligados viram null no tema ("sem contorno / sem halo").
        bool border = custom.ShowsBorder ?? theme.BorderHex is not null;
        // An unset toggle keeps the preset's state: a theme with no glow colour stays glowless
        // unless ShowsGlow is explicitly true.
        bool glow = custom.ShowsGlow ?? theme.GlowHex is not null;
        // Seasonal customization suppresses ONLY the referenced part: turning an embellishment off
        // clears just that column; otherwise the theme's own decoration is kept as authored.
        // Plain themes keep Decoration null whatever the bools are.
        var decoration = theme.Decoration;
        if (decoration is not null)
        {
            // The decoration is copied before its parts are cleared, so the shared catalogue entry
            // is never mutated by a customization.
            ThemeDecoration d = decoration with { };
            // an absent bool means no customization on that part.
            if (custom.ShowsSnowfall == false) d.Particles = null;
            if (custom.ShowsSnowCap == false) d.EdgeCover = null;
            // Lights are cleared to an empty list rather than null, so consumers can enumerate
            // them without a null check.
            if (custom.ShowsLights == false) d.Lights = [];
            decoration = d;
        }

        // When a toggle is forced on for a preset that has no colour of its own, a built-in
        // default colour is used: white for the border, cyan for the glow.
        return theme with
        {
            Background = CustomizedBackground(theme.Background, custom),
            BorderHex = border ? custom.BorderHex ?? theme.BorderHex ?? "#FFFFFF" : null,
            BorderWidth = border ? Math.Max(custom.BorderWidth ?? theme.BorderWidth, 0.5) : 0,
            GlowHex = glow ? custom.GlowHex ?? theme.GlowHex ?? "#00E5FF" : null,
            CornerRadiusScale = custom.CornerRadiusScale ?? theme.CornerRadiusScale,
            ShowsReflections = custom.ShowsReflections ?? theme.ShowsReflections,
            SeparatorHex = custom.SeparatorHex ?? theme.SeparatorHex,
            Decoration = decoration
        };
    }

    /// <summary>Troca as cores/transparência da textura do preset, preservando-lhe o processamento.</summary>
    private static ThemeBackground CustomizedBackground(ThemeBackground background, ThemeCustomization custom) =>
        background.Kind switch
        {
            // Glass com cor escolhida vira vidro fosco dessa cor.
            BackgroundKind.Glass when custom.TopHex is not null =>
                ThemeBackground.Frosted(custom.TopHex, custom.Opacity ?? 0.55),
            BackgroundKind.Liquid or BackgroundKind.Frosted => background with
            {
                Top = custom.TopHex ?? background.Top,
                Opacity = custom.Opacity ?? background.Opacity
            },
            BackgroundKind.Gradient or BackgroundKind.Shelf => background with
            {
                Top = custom.TopHex ?? background.Top,
                Bottom = custom.BottomHex ?? background.Bottom,
                Opacity = custom.Opacity ?? background.Opacity
            },
            _ => background
        };

    /// <summary>
    /// The order matters: the first entry is the fallback for Named, and it is also the theme
    /// DefaultId names.
    /// </summary>
    public static readonly IReadOnlyList<BarTheme> Regular =
    [
        new("native", "Native", ThemeBackground.Glass, CornerRadiusScale: 0.40, BorderHex: null, BorderWidth: 0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: null, SeparatorHex: null),
        new("liquid", "Liquid Glass", ThemeBackground.Liquid(null, 0.25), CornerRadiusScale: 0.50, BorderHex: null, BorderWidth: 0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: null, SeparatorHex: null),
        new("midnight", "Midnight", ThemeBackground.Frosted("#0B1020", 0.55), CornerRadiusScale: 0.40, BorderHex: "#FFFFFF", BorderWidth: 0.5,
            GlowHex: null, ShowsReflections: false, IndicatorHex: null, SeparatorHex: "#FFFFFF"),
        new("rocket", "Rocket", ThemeBackground.Gradient("#3A3F4B", "#0E1014", 0.82), CornerRadiusScale: 0.18, BorderHex: "#8FB6FF", BorderWidth: 1.0,
            GlowHex: "#4C8DFF", ShowsReflections: true, IndicatorHex: "#7FB2FF", SeparatorHex: "#8FB6FF"),
        new("aqua", "Aqua Shelf", ThemeBackground.Shelf("#F2F5FA", "#A9B4C2", 0.72), CornerRadiusScale: 0.08, BorderHex: "#FFFFFF", BorderWidth: 1.0,
            GlowHex: null, ShowsReflections: true, IndicatorHex: "#5AC8FA", SeparatorHex: "#6B7280"),
        new("neon", "Neon", ThemeBackground.Gradient("#0A0A12", "#000000", 0.88), CornerRadiusScale: 0.50, BorderHex: "#FF2BD6", BorderWidth: 1.5,
            GlowHex: "#00E5FF", ShowsReflections: false, IndicatorHex: "#00E5FF", SeparatorHex: "#FF2BD6"),
        new("canarinho", "Canarinho", ThemeBackground.Gradient("#FFDF00", "#009C3B", 0.85), CornerRadiusScale: 0.45, BorderHex: "#002776", BorderWidth: 1.5,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#002776", SeparatorHex: "#002776"),
        new("paper", "Paper", ThemeBackground.Gradient("#FFFFFF", "#F1F1EE", 0.96), CornerRadiusScale: 0.30, BorderHex: "#D4D4D0", BorderWidth: 1.0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#3F3F46", SeparatorHex: "#A1A1AA"),
        new("floating", "Floating", ThemeBackground.None, CornerRadiusScale: 0.40, BorderHex: null, BorderWidth: 0,
            GlowHex: null, ShowsReflections: true, IndicatorHex: null, SeparatorHex: null)
    ];

    // Holiday skins.
    public static readonly IReadOnlyList<BarTheme> Seasonal =
    [
        new("halloween", "Halloween", ThemeBackground.Gradient("#3B1A55", "#12081B", 0.92), CornerRadiusScale: 0.30, BorderHex: "#FF8A1F", BorderWidth: 1.0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#FF7A00", SeparatorHex: "#FF8A1F",
            Decoration: new ThemeDecoration(ParticleKind.Bats, EdgeCoverKind.Cobwebs, ["#FF7A00", "#FF9A1F", "#FFB347"], LightKind.Pumpkin, null, false)),
        new("haunted-night", "Haunted Night", ThemeBackground.Gradient("#18302F", "#060E0F", 0.82), CornerRadiusScale: 0.40, BorderHex: "#A8FFB8", BorderWidth: 1.0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#A8FFB8", SeparatorHex: "#A8FFB8",
            Decoration: new ThemeDecoration(ParticleKind.Fog, EdgeCoverKind.Slime, ["#B8FF9E", "#D2B8FF"], LightKind.Ghost, null, false)),
        // Candy Corn reuses the Pumpkin light kind.
        new("candy-corn", "Candy Corn", ThemeBackground.Gradient("#FFF8EC", "#F5E5CC", 0.95), CornerRadiusScale: 0.35, BorderHex: null, BorderWidth: 0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#E8650F", SeparatorHex: "#E8650F",
            Decoration: new ThemeDecoration(ParticleKind.Leaves, EdgeCoverKind.Leaves, ["#F07C1A", "#8A4FB8", "#F07C1A", "#FFD23F"], LightKind.Pumpkin, null, true)),
        new("christmas", "Christmas", ThemeBackground.Gradient("#1F5C3F", "#0B2B1D", 0.92), CornerRadiusScale: 0.30, BorderHex: "#F2D27A", BorderWidth: 1.0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#FF4B4B", SeparatorHex: "#F2D27A",
            Decoration: new ThemeDecoration(ParticleKind.Snow, EdgeCoverKind.Snow, ["#FF3B30", "#FFD60A", "#34C759", "#0A84FF"], LightKind.Bulb, null, false)),
        new("snowy-night", "Snowy Night", ThemeBackground.Gradient("#1B2A4A", "#0A1226", 0.8), CornerRadiusScale: 0.40, BorderHex: "#CFE3FF", BorderWidth: 1.0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#CFE3FF", SeparatorHex: "#CFE3FF",
            Decoration: new ThemeDecoration(ParticleKind.Snow, EdgeCoverKind.Snow, ["#FFF4D6", "#FFE8A3"], LightKind.Bulb, null, false)),
        new("candy-cane", "Candy Cane", ThemeBackground.Gradient("#FFFFFF", "#F3E9E9", 0.95), CornerRadiusScale: 0.35, BorderHex: null, BorderWidth: 0,
            GlowHex: null, ShowsReflections: false, IndicatorHex: "#D7263D", SeparatorHex: "#D7263D",
            Decoration: new ThemeDecoration(ParticleKind.Snow, EdgeCoverKind.Snow, ["#D7263D", "#1E8E3E", "#D7263D", "#FFD60A"], LightKind.Bulb, "#D7263D", false))
    ];
}
