/// <summary>
/// Holds a treasure's level data and picks its ability JSON: the "0" entry when present, otherwise
/// the entry keyed by the school number.
/// </summary>
public class Treasure {

    public int id;

    public int lv;

    public string name;

    public string lvName;

    public LitJson.JsonData ability;

    public LitJson.JsonData getAbility(int school) {
        if (Global.JsonDataContainsKey(ability, "0")) {
            return ability["0"];
        }

        return ability[""+school];
    }
}
