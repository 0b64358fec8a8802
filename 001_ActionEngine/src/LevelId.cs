/*
 * Identifies a level as either a world level or a hidden level under a category. It also builds a
 * resource key from it: the key is category@level, or just the number when no category is set.
 */
using System;
using System.Text;

[Serializable]
public struct LevelId
{
    public enum Kind
    {
        WORLD,
        HIDDEN
    }

    public Kind kind;

    public string category;

    public int level;

    public bool IsWorldLevel => kind == Kind.WORLD;

    public bool IsHiddenLevel => kind == Kind.HIDDEN;


    public static LevelId Create(Kind kind, string category, int level) =>
        new LevelId { kind = kind, category = category, level = level };


    public static LevelId WorldLevel(int level) =>
        new LevelId { kind = Kind.WORLD, category = null, level = level };

    public static LevelId HiddenLevel(string setId, int level) =>
        new LevelId { kind = Kind.HIDDEN, category = setId, level = level };


    public string ToResourceIdentifier()
    {
        var builder = new StringBuilder();
        // Null and empty categories both give a bare number. WorldLevel(12) yields "12", while
        // HiddenLevel("spring", 12) yields "spring@12".
        if (category != null && category.Length > 0)
        {
            builder.Append(category).Append('@');
        }
        builder.Append(level);
        return builder.ToString();
    }
}
