/// <summary>
/// Plain data record for a crystal campaign bonus, holding its type, counts and image.
/// </summary>
public struct CrystalCampaignBonus {
    public string shopName;
    public string  name;
    public Bonus.BonusType  type;
    public int  num;
    public int  param;
    public int  limit;
    public string  image;
}
