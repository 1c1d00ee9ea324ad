/*
 * Carries one run's outcome with the player's identifier and token: dungeon and floor, result type
 * and level, gold, score, experience, equipped stat totals and a floor record flag. The
 * constructor copies each argument into the field of the same name.
 */
using UnityEngine;

public class result  {
  public string identifier;
  public string APITOKEN;
  public int    dungeon_code;
  public int    floor_num;
  public int    result_type;
  public int    result_level;
  public int    result_gold;
  public int    result_score;
  public float  result_exp;
  public int    equip_hp;
  public int    equip_critical;
  public int    equip_attack;
  public int    equip_defense;
  public int    app_version;
  public bool   floorRecored;

  public result (string identifier, string APITOKEN, int dungeon_code, int floor_num, int result_type, int result_level, int result_gold, int result_score, float result_exp, int equip_hp, int equip_critical, int equip_attack, int equip_defense, bool floorRecored) {
    this.identifier      = identifier;
    this.APITOKEN        = APITOKEN;
    this.dungeon_code    = dungeon_code;
    this.floor_num       = floor_num;
    this.result_type     = result_type;
    this.result_level    = result_level;
    this.result_gold     = result_gold;
    this.result_score    = result_score;
    this.result_exp      = result_exp;
    this.equip_hp        = equip_hp;
    this.equip_critical  = equip_critical;
    this.equip_attack    = equip_attack;
    this.equip_defense   = equip_defense;
    // Not a parameter: it is always taken from GM.VERSION when the result is built.
    this.app_version     = GM.VERSION;
    this.floorRecored    = floorRecored;
  }
}
