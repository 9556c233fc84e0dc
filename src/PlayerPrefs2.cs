/*
 * Saves booleans as PlayerPrefs ints 1 or 0; reading treats only 1 as true, so missing keys read
 * false.
 */
using UnityEngine;
public class PlayerPrefs2 {
    public static void SetBool(string key,bool state)
    {
        PlayerPrefs.SetInt(key,(state==true)?1:0);
    }
    public static bool GetBool(string key)
    {
      int b =PlayerPrefs.GetInt(key);
      if(b==1)
        {
            return true;
        }
        return false;
    }
}
