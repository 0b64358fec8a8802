/*
 * Fluent builder that collects modifiers, modification mappers and options, then passes them to a
 * new PlatformPainter in Build. AddModifier, AddMapper and SetOptions each return the builder, so
 * calls can be chained.
 */
using System.Collections.Generic;

public sealed class PlatformPainterBuilder
{
    /// <summary>
    /// Registers the five stock modifiers in this order, followed by the default mesh mapper.
    /// Options stay at a fresh default instance unless SetOptions is called.
    /// </summary>
    public static PlatformPainterBuilder Default()
    {
        var builder = new PlatformPainterBuilder();
        builder
            .AddModifier(new PlatformMixedTilesetModifier())
            .AddModifier(new PlatformTilesetModifier())
            .AddModifier(new Platform2DShadowModifier())
            .AddModifier(new PlatformSizeModifier())
            .AddModifier(new PlatformWorldMaterialModifier())
            .AddMapper(PlatformPainter.DefaultMeshMapper);
        return builder;
    }

    /// <summary>
    /// Modifierを加える
    /// </summary>
    public PlatformPainterBuilder AddModifier(PlatformModifierBase modifier)
    {
        modifiers_.Add(modifier);
        return this;
    }

    public PlatformPainterBuilder AddMapper(PlatformPainter.PlatformModificationMapper mapper)
    {
        mappers_.Add(mapper);
        return this;
    }

    /// <summary>
    /// Optionsを設定する
    /// </summary>
    public PlatformPainterBuilder SetOptions(PlatformPainterOptions options)
    {
        options_ = options;
        return this;
    }

    /// <summary>
    /// PlatformPainterを作成する
    /// </summary>
    public PlatformPainter Build()
    {
        // The builder hands over its own lists and options object; nothing is copied here.
        return new PlatformPainter(options_, modifiers_, mappers_);
    }
    
    private List<PlatformModifierBase> modifiers_ = new List<PlatformModifierBase>();

    private List<PlatformPainter.PlatformModificationMapper> mappers_ = new List<PlatformPainter.PlatformModificationMapper>();

    private PlatformPainterOptions options_ = new PlatformPainterOptions();
}
