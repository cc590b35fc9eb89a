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
        var customized = theme with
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
        return customized;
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
        new("native", "Native", ThemeBackground.Glass, opacity: 0.40, borderHex: null, borderWidth: 0,
            glowHex: null, tabbedStrip: false, accentHex: null, separatorHex: null),
        new("liquid", "Liquid Glass", ThemeBackground.Liquid(null, 0.25), opacity: 0.50, borderHex: null, borderWidth: 0,
            glowHex: null, tabbedStrip: false, accentHex: null, separatorHex: null),
        new("midnight", "Midnight", ThemeBackground.Frosted("#0B1020", 0.55), opacity: 0.40, borderHex: "#FFFFFF", borderWidth: 0.5,
            glowHex: null, tabbedStrip: false, accentHex: null, separatorHex: "#FFFFFF"),
        new("rocket", "Rocket", ThemeBackground.Gradient("#3A3F4B", "#0E1014", 0.82), opacity: 0.18, borderHex: "#8FB6FF", borderWidth: 1.0,
            glowHex: "#4C8DFF", tabbedStrip: true, accentHex: "#7FB2FF", separatorHex: "#8FB6FF"),
        new("aqua", "Aqua Shelf", ThemeBackground.Shelf("#F2F5FA", "#A9B4C2", 0.72), opacity: 0.08, borderHex: "#FFFFFF", borderWidth: 1.0,
            glowHex: null, tabbedStrip: true, accentHex: "#5AC8FA", separatorHex: "#6B7280"),
        new("neon", "Neon", ThemeBackground.Gradient("#0A0A12", "#000000", 0.88), opacity: 0.50, borderHex: "#FF2BD6", borderWidth: 1.5,
            glowHex: "#00E5FF", tabbedStrip: false, accentHex: "#00E5FF", separatorHex: "#FF2BD6"),
        new("canarinho", "Canarinho", ThemeBackground.Gradient("#FFDF00", "#009C3B", 0.85), opacity: 0.45, borderHex: "#002776", borderWidth: 1.5,
            glowHex: null, tabbedStrip: false, accentHex: "#002776", separatorHex: "#002776"),
        new("paper", "Paper", ThemeBackground.Gradient("#FFFFFF", "#F1F1EE", 0.96), opacity: 0.30, borderHex: "#D4D4D0", borderWidth: 1.0,
            glowHex: null, tabbedStrip: false, accentHex: "#3F3F46", separatorHex: "#A1A1AA"),
        new("floating", "Floating", ThemeBackground.None, opacity: 0.40, borderHex: null, borderWidth: 0,
            glowHex: null, tabbedStrip: true, accentHex: null, separatorHex: null)
    ];

    // Holiday skins.
    public static readonly IReadOnlyList<BarTheme> Seasonal =
    [
        new("halloween", "Halloween", ThemeBackground.Gradient("#3B1A55", "#12081B", 0.92), opacity: 0.30, borderHex: "#FF8A1F", borderWidth: 1.0,
            glowHex: null, tabbedStrip: false, accentHex: "#FF7A00", separatorHex: "#FF8A1F",
            decoration: new ThemeDecoration(ParticleKind.Bats, EdgeCoverKind.Cobwebs, ["#FF7A00", "#FF9A1F", "#FFB347"], LightKind.Pumpkin, null, false)),
        new("haunted-night", "Haunted Night", ThemeBackground.Gradient("#18302F", "#060E0F", 0.82), opacity: 0.40, borderHex: "#A8FFB8", borderWidth: 1.0,
            glowHex: null, tabbedStrip: false, accentHex: "#A8FFB8", separatorHex: "#A8FFB8",
            decoration: new ThemeDecoration(ParticleKind.Fog, EdgeCoverKind.Slime, ["#B8FF9E", "#D2B8FF"], LightKind.Ghost, null, false)),
        // Candy Corn reuses the Pumpkin light kind.
        new("candy-corn", "Candy Corn", ThemeBackground.Gradient("#FFF8EC", "#F5E5CC", 0.95), opacity: 0.35, borderHex: null, borderWidth: 0,
            glowHex: null, tabbedStrip: false, accentHex: "#E8650F", separatorHex: "#E8650F",
            decoration: new ThemeDecoration(ParticleKind.Leaves, EdgeCoverKind.Leaves, ["#F07C1A", "#8A4FB8", "#F07C1A", "#FFD23F"], LightKind.Pumpkin, null, true)),
        new("christmas", "Christmas", ThemeBackground.Gradient("#1F5C3F", "#0B2B1D", 0.92), opacity: 0.30, borderHex: "#F2D27A", borderWidth: 1.0,
            glowHex: null, tabbedStrip: false, accentHex: "#FF4B4B", separatorHex: "#F2D27A",
            decoration: new ThemeDecoration(ParticleKind.Snow, EdgeCoverKind.Snow, ["#FF3B30", "#FFD60A", "#34C759", "#0A84FF"], LightKind.Bulb, null, false)),
        new("snowy-night", "Snowy Night", ThemeBackground.Gradient("#1B2A4A", "#0A1226", 0.8), opacity: 0.40, borderHex: "#CFE3FF", borderWidth: 1.0,
            glowHex: null, tabbedStrip: false, accentHex: "#CFE3FF", separatorHex: "#CFE3FF",
            decoration: new ThemeDecoration(ParticleKind.Snow, EdgeCoverKind.Snow, ["#FFF4D6", "#FFE8A3"], LightKind.Bulb, null, false)),
        new("candy-cane", "Candy Cane", ThemeBackground.Gradient("#FFFFFF", "#F3E9E9", 0.95), opacity: 0.35, borderHex: null, borderWidth: 0,
            glowHex: null, tabbedStrip: false, accentHex: "#D7263D", separatorHex: "#D7263D",
            decoration: new ThemeDecoration(ParticleKind.Snow, EdgeCoverKind.Snow, ["#D7263D", "#1E8E3E", "#D7263D", "#FFD60A"], LightKind.Bulb, "#D7263D", false))
    ];
}
