/*
 * Builds a level's display title. World levels use the localized "game.title" format with the
 * level number; any other kind joins a localized short set name, a space and the number.
 */
using UnityEngine;

public static class LevelTitleUtility
{
    public static string GetLocalizedLevelTitle(LevelId levelId)
    {
        if (levelId.IsWorldLevel)
        {
            return Locale.Format("game.title", levelId.level);
        }
        else
        {
            var eventId = levelId.category;
            var eventLevel = levelId.level;
            var eventMascotName = Locale.Text("mascot_set." + eventId + "_short");
            return eventMascotName + " " + eventLevel;
        }
    }
}
