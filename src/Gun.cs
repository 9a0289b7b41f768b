/// <summary>
/// A gun's stats. The name ends in the gun's type (Namer puts it last), which setType reads back.
/// </summary>
public class Gun
{
    public string name;
    public int mag;
    public float fireRate;
    public float range;
    public int damage;
    public bool penetration;
    public bool spread;
    public bool automatic;
    public int pool;
    public int cost;
    public string type;

    public Gun(string name, int mag, float fireRate, float range, int damage, bool penetration, bool spread, bool automatic)
    {
        this.name = name;
        this.mag = mag;
        this.fireRate = fireRate;
        this.range = range;
        this.damage = damage;
        this.penetration = penetration;
        this.spread = spread;
        this.automatic = automatic;
        pool = mag * 4;
        cost = (damage + mag) * 10;
    }

    public void setType()
    {
        type = name.Substring(name.LastIndexOf(' ') + 1);
    }
}
