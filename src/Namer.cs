/*
 * Builds a random gun name from one prefix and one type word. The type is drawn from those the
 * gun's flags allow, and the prefix is taken from damage, magazine size or fire rate.
 */
using System.Collections.Generic;
using UnityEngine;
public static class Namer
{
    private static string[] damage=new string[]{"pitiful ","weak ","","strong ","painful "};
    private static string[] mag=new string[]{"skinny ","slim ","","fat ","grande "};
    private static string[] speed=new string[]{"hyper ","speedy ","","slow ","lazy "};
    private static string[] type=new string[]{"pistol","sniper","rifle","shotgun"};
    public static string create(Gun g){
        string gunname="";
        // Index 0 (pistol) is always possible. Penetration adds sniper, automatic adds rifle and
        // spread adds shotgun.
        List<int> options=new List<int>();
        options.Add(0);
        if(g.penetration){
            options.Add(1);
        }
        if(g.automatic){
            options.Add(2);
        }
        if(g.spread){
            options.Add(3);
        }
        //Random
        int typenum=Mathf.RoundToInt(UnityEngine.Random.Range(0,options.Count));
        int ran=options[typenum];
        // Gives 0, 1 or 2, which picks the damage, magazine or speed prefix.
        int letter=Mathf.RoundToInt(UnityEngine.Random.Range(0,3));
        // The middle entry of each prefix table is empty, so mid values add no prefix. For
        // example, damage 45 gives index 2 and an empty prefix.
        string dam=damage[Mathf.Clamp(Mathf.RoundToInt(g.damage/20),0,4)];
        // This works out to mag/4 clamped to 0..4: mag 8 gives index 2, and mag 40 clamps to 4,
        // "grande ".
        string magsi=mag[Mathf.RoundToInt((Mathf.Clamp(g.mag/40f*10,0,4)))];
        string spee=speed[Mathf.Clamp(Mathf.RoundToInt(g.fireRate*5),0,4)];
        string[] pre=new string[]{dam,magsi,spee};
        gunname+=pre[letter];
        gunname+=type[ran];
        return gunname;
    }
}
