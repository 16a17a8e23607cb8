/*
 * Turns the sprites under one ID into a Data record once and keeps it in a shared cache keyed by
 * ID. GetData groups the loaded sprites into sheets by name. It splits the walk sheet into four
 * directions of four frames, using the first frame of each as the standing pose, and stores every
 * other sheet whole under its name.
 */
using UnityEngine;
using System.Collections.Generic;

// Loads and caches the sprites of Resources/Humanoids/<spriteID>/: the sheet walk holds four frames each of
// walking south, west, north and, where drawn, east; every other sheet is a named animation.
public class AnimationHolder {
    public static readonly AnimationHolder instance = new AnimationHolder();

    public class Data {
        public Sprite[] WalkingNorth, WalkingSouth, WalkingEast, WalkingWest;
        public Sprite StationaryNorth, StationarySouth, StationaryEast, StationaryWest;
        public Dictionary<string, Sprite[]> OtherAnimations = new Dictionary<string, Sprite[]>();
    }

    private Dictionary<string, Data> Cache = new Dictionary<string, Data>();

    public Data GetData(string spriteID) {
        if (string.IsNullOrEmpty(spriteID)) {
            return null;
        }
        Data data;
        if (Cache.TryGetValue(spriteID, out data)) {
            return data;
        }

        Sprite[] sprites = Resources.LoadAll<Sprite>("Humanoids/" + spriteID);
        // A failed load is logged and not cached, so each later call for that ID tries to load
        // again.
        if (sprites.Length == 0) {
            Debug.LogError("AnimationHolder:GetData: unable to load sprites. Name: " + spriteID + " ;");
            return null;
        }

        var sheets = new Dictionary<string, List<Sprite>>();
        foreach (Sprite sprite in sprites) {
            // The sheet is the name up to the last underscore: "walk_5" belongs to "walk"; a name
            // with no underscore makes Substring throw.
            string sheet = sprite.name.Substring(0, sprite.name.LastIndexOf('_'));
            if (!sheets.ContainsKey(sheet)) {
                sheets[sheet] = new List<Sprite>();
            }
            sheets[sheet].Add(sprite);
        }

        data = new Data();
        foreach (var sheet in sheets) {
            if (sheet.Key == "walk") {
                data.WalkingSouth = Frames(sheet.Value, 0);
                data.WalkingWest = Frames(sheet.Value, 1);
                data.WalkingNorth = Frames(sheet.Value, 2);
                data.WalkingEast = Frames(sheet.Value, 3);
                data.StationarySouth = data.WalkingSouth != null ? data.WalkingSouth[0] : null;
                data.StationaryWest = data.WalkingWest != null ? data.WalkingWest[0] : null;
                data.StationaryNorth = data.WalkingNorth != null ? data.WalkingNorth[0] : null;
                data.StationaryEast = data.WalkingEast != null ? data.WalkingEast[0] : null;
            } else {
                data.OtherAnimations[sheet.Key] = sheet.Value.ToArray();
            }
        }
        Cache[spriteID] = data;
        return data;
    }

    // the four frames of one direction, or null where the sheet has none
    private static Sprite[] Frames(List<Sprite> walk, int direction) {
        // Direction d takes frames 4d to 4d+3 and needs at least 4d+4 of them. A 12-frame walk
        // sheet therefore has south, west and north, while east, needing 16, is null, and so is
        // StationaryEast.
        return walk.Count >= direction * 4 + 4 ? walk.GetRange(direction * 4, 4).ToArray() : null;
    }
}
