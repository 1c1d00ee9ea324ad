/*
 * Models an inventory item whose kind number selects its family. Kinds 0 to 3 are ring, neck,
 * sword and shield equipment with one stat in param[kind]. Kinds 10 to 19 are magic and 20 to 22
 * are gems, and quest items carry the questItem flag and look up GM.questItem at kind-100.
 * Constructors copy given values, roll a random drop from a floor through itemInit, build shop
 * stock, or wrap a counted quest drop. Stat getters add the option bonus and level to param, while
 * prices, names and sprites come from the rank tables, GM.message and Resources.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class item  {
  public string  id;
	public int     kind;
	public int     rank;
	/// <summary>
	/// Indexed 0 critical, 1 hp, 2 attack, 3 defence by the getters. Random and shop generation
	/// fill only param[kind] and leave the others 0, which also switches off the level bonus for
	/// those stats.
	/// </summary>
	public int[]   param = new int[4];
	public int     rare;
	public int     level;
	/// <summary>
	/// 99 means no option. Values 1 to 4 add 10% to 40% of a stat through getOption, and they raise
	/// the price and show an overlay sprite.
	/// </summary>
	public int     option;
	public List<int>    extra;
  public int effect;
	public int     num;
	public bool    numItem;
  public bool    locked;
  public bool    questItem;
	
	public int       equip;
	public bool  active;

  /// <summary>
  /// Shared by every item. mkcount bumps it once per id, and only its last two digits reach the id.
  /// </summary>
  public static int idcount = 0;
	/// <summary>
	/// Indexed by gem level 0 to 3 in getPrice.
	/// </summary>
	private static int[] gemPrice   = new int[] { 1000 , 3000 , 5000 , 8000 };
  /// <summary>
  /// Base equipment price for each rank 0 to 11.
  /// </summary>
  private static int[] levelPrice = new int[] {   50 ,  200 ,  500 , 1500 , 2000 , 4000 , 8000 , 15000 , 30000 , 45000 , 60000 , 80000 };
	/// <summary>
	/// One row per equipment kind 0 to 3 and a min,max pair per rank. Column rank*2 is the lowest
	/// roll and rank*2+1 the highest, both inclusive, so rank 11 reads columns 22 and 23.
	/// </summary>
	private static short[ , ] paramBase = new short[,] { { 5,10, 10,15, 15,20, 20,25, 25,30, 30,35, 35,40, 40,50, 50,60, 60,70, 70,80, 80,150 },
																											 { 5,10, 11,20, 20,25, 25,30, 30,35, 35,40, 40,45, 45,50, 50,55, 55,60, 60,75, 75,100 },
																											 { 1,3 , 3 ,6 ,  6 ,9 , 10 ,14, 14 ,18, 18 ,24, 24 ,29, 30 ,35, 35 ,40, 40 ,48, 48 ,55, 50 ,80 },
																											 { 1,4 , 4 ,7 ,  7 ,10, 10 ,12, 12 ,14, 14 ,16, 16 ,18, 18 ,24, 24 ,30, 30 ,36, 36 ,42, 40 ,60 } };
  /// <summary>
  /// Damage cut factor by rank for getCutRate. Each upgrade level takes 0.01 off it.
  /// </summary>
  public static float[] cutParam      = new float[] { 0.32f, 0.31f, 0.30f, 0.29f, 0.28f, 0.27f, 0.26f, 0.25f, 0.24f, 0.23f, 0.22f, 0.21f, 0.20f, 0.19f, 0.18f, 0.17f, 0.16f, 0.15f, 0.14f, 0.13f, 0.12f, 0.11f, 0.10f, 0.08f};
  
	/// <summary>
	/// param needs at least four entries. The item starts unequipped at level 0 as a single,
	/// non-stack item with a fresh id.
	/// </summary>
	public  item( int kind, int rank, int[] param, int rare, int option, int effect  ) {//ItemGenerate
		this.kind   = kind;
		this.rank   = rank;
		for ( int i = 0; i < 4; i++ ) {
			this.param[i] = param[i];
		}
    this.rare    = rare;
		this.option  = option;
    this.effect  = effect;

		this.id = this.makeID();
		
		this.active  = true;
		this.equip   = 0;
		this.level   = 0;
		this.num     = 1;
		this.numItem = false;
    this.locked  = false;
    this.questItem = false;
	}

  //questitem
  public item(int itemid, int num, int rarerate, bool sw) {
    this.questItem = true;

    // getName and getSellPrice index GM.questItem with kind-100, and the sprite lookup needs kind
    // 100 or more, so itemid must be at least 100.
    this.kind = itemid;
    this.equip = 0;
    this.active = true;
    this.level = 0;
    this.option = 99;
    
    // rarerate here is a tier, not a percent: 1 or less gives rare 5, each step up lowers it by
    // one, and anything above 5 gives 0.
    if ( rarerate <= 1 ) {
      this.rare = 5;
    } 
    else if( rarerate <= 2 ) {
      this.rare = 4;
    } 
    else if( rarerate <= 3 ) {
      this.rare = 3;
    } 
    else if( rarerate <= 4 ) {
      this.rare = 2;
    } 
    else if( rarerate <= 5 ) {
      this.rare = 1;
    } 
    else {
      this.rare = 0;
    }

    numItem = true;
    this.num = num;
  }

  //for shop
	public item (int kind, int level) {
    if ( kind < 4 ) {                 //SHOP WEPON <3
      this.makeShopWepon( kind, level );
		}
		else {
      if( kind >= 10 && kind < 20 ) {    //magin 10-19
        this.kind   = kind;
        this.active = true;
        this.equip  = 0;
        this.level  = 0;
        this.option = 99;
        this.rare   = kind / 2;
        this.num    = 1;
        this.numItem= false;
      }
      else if ( kind >= 20 && kind <= 22 ) {     //GEM 
				this.kind   = kind;
				this.active = true;
				this.equip  = 0;
				this.level  = level;
				this.option = 99;
				this.rare   = level + 1;
				this.num    = 1;
				this.numItem= true;
			}

      this.questItem = false;
      this.locked = false;
		}
	}

  /// <summary>
  /// genId 2 doubles the floor used to pick the rank. Floor 12 then rolls as floor 24 would, ranks
  /// 1 to 3 before the rare bump.
  /// </summary>
  public  item ( int floor, int rarerate, int kind, int genId ) {
    int floorRank = floor;
    if( genId == 2 ) {
      floorRank = floor * 2;
    }

    itemInit( floorRank, rarerate, kind );
  }

  public  item ( int floor, int rarerate, int kind ) {
    itemInit( floor, rarerate, kind );
  }

  //Clone is strange func
  public item( item i ) {
    // Copies stats, level, count and quest flag. The copy gets a new id and starts unequipped,
    // active and unlocked.
    this.kind    = i.kind;
    this.rank    = i.rank;
    this.param[0] = i.param[0];
    this.param[1] = i.param[1];
    this.param[2] = i.param[2];
    this.param[3] = i.param[3];
    this.rare    = i.rare;
    this.level   = i.level;
    this.option  = i.option;
    this.effect  = i.effect;

    this.id      = this.makeID();
    this.active  = true;
    this.equip   = 0;
    this.num     = i.num;
    this.numItem = i.numItem;
    this.locked  = false;
    this.questItem = i.questItem;
  }

  /// <summary>
  /// Picks a base rank from the floor band and may bump it by the rarerate percent. It then chooses
  /// among one lower, the base and one higher, rolls the stat from paramBase and may add an option.
  /// </summary>
  private void itemInit( int  floor, int rarerate, int kind ) {
    int rank  = 0;
		int rank2 = 0;
		int rank3 = 0;

    // Integer Random.Range excludes its upper bound, so the bands give these ranks: floors 0 to 5
    // give 0, 6 to 10 give 0-1, 11 to 20 give 0-2, 21 to 30 give 1-3, 31 to 40 give 2-4, 41 to 50
    // give 2-5, 51 to 60 give 3-6, 61 to 70 give 3-7, 71 to 80 give 4-8 and 81 to 90 give 5-9.
    if( floor >= 0 && floor <= 5 ) {              //1～6
      rank  = 0;
    }
    else if( floor > 5 && floor <= 10 ) {         //6～11
        rank  = UnityEngine.Random.Range( 0,  2 );
    }
    else if( floor >10 && floor <= 20 ) {        //11～21
      rank  = UnityEngine.Random.Range( 0 + 0,  2 + 1 );
    }
    else if( floor > 20 && floor <= 30 ) {        //21～31
      rank  = UnityEngine.Random.Range( 0 + 0 + 1,  2 + 1 + 1 );
    }
    else if( floor > 30 && floor <= 40 ) {        //31～41
      rank  = UnityEngine.Random.Range( 0 + 0 + 2,  2 + 1 + 2 );
    }
    else if( floor > 40 && floor <= 50 ) {        //41～51
			rank  = UnityEngine.Random.Range( 0 + 0 + 2,  2 + 1 + 3 );
    }
    else if( floor > 50 && floor <= 60 ) {        //51～61
			rank  = UnityEngine.Random.Range( 0 + 0 + 3,  2 + 1 + 4 );
    }
    else if( floor > 60 && floor <= 70 ) {        //61～71
      rank  = UnityEngine.Random.Range( 0 + 0 + 3,  2 + 1 + 5 );
    }
    else if( floor > 70 && floor <= 80 ) {        //71～81
			rank  = UnityEngine.Random.Range( 0 + 0 + 4,  2 + 1 + 6 );
    }
    else if( floor > 80 && floor <= 90 ) {        //81～91
			rank  = UnityEngine.Random.Range( 0 + 0 + 5,  2 + 1 + 7 );
    }
    else if( floor > 80 && floor <= 100 ) {       //81～101
			rank  = UnityEngine.Random.Range( 0 + 0 + 6,  2 + 1 + 8 );
    }
    else {
			// Floors above 100, and negative floors, land here with ranks 7 to 11.
			rank  = UnityEngine.Random.Range( 0 + 0 + 7,  2 + 1 + 9 );
    }

    rank3 = rank + 1;
    rank2 = rank - 1;

		//OKOKI ITEM
    int rareseed = UnityEngine.Random.Range( 0, 100 );
    // With rarerate 10, rolls 0 to 9 raise the base and the upper choice by one. The lower choice
    // is not raised.
    if( rareseed < rarerate ) {
      rank  = rank  + 1;
      rank3 = rank3 + 1;
    }
		// Caps at rank 11, the last column pair in paramBase. Base 11 with the bump gives 12 and
		// 13, which both become 11.
		if( rank >= 11 ) {
			rank  = 11;
			rank3 = 11;
		}
		// Keeps the lower choice at 0 when the base rank is 0.
		if( rank2 < 0 ) {
			rank2 = 0;
		}
    Debug.Log( "ITEMRATE -> "+floor + ":" +  rank2 + " " + rank + " " + rank3 );

    //pick
    rareseed = UnityEngine.Random.Range( 0, 100 );
    // Rolls 0 to 19 (20%) take the lower rank, 95 to 99 (5%) the upper, and the other 75% the
    // base.
    if( rareseed < 20 ) { 
      this.rank = rank2;
    } 
    else if( rareseed >= 95 ) {
      this.rank = rank3;
    }
    else {
      this.rank = rank;
    }

    this.kind = kind;
    // Inclusive roll between the rank's min and max: kind 2 at rank 0 gives 1 to 3. kind must be 0
    // to 3 to have a paramBase row.
    this.param[kind]  = UnityEngine.Random.Range( paramBase[kind, this.rank*2] , paramBase[kind, this.rank*2+1]+1 );
    this.option = 99;
    // Rarity steps up every three ranks: rank 7 gives 2.
    this.rare   = this.rank/3;

    // Ranks 3 and up get a flat 3% roll first. When it fails, or below rank 3, the rarerate
    // percent applies instead. In both cases rolls 0 to 70 give option 1, 71 to 85 give 2, 86 to
    // 95 give 3 and 96 to 99 give 4, and rare rises by one.
    if( this.rank >= 3 && UnityEngine.Random.Range( 0, 100 ) < 3 ) { //NO TEKAGENN
      int option = UnityEngine.Random.Range( 0, 100 );
      if( option > 95 )       { this.option = 4; }
      else if( option > 85 )  { this.option = 3; }
      else if( option > 70 )  { this.option = 2; }
      else                    { this.option = 1; }
      this.rare++;
    } else {
      rareseed = UnityEngine.Random.Range( 0, 100 );
      if( rareseed < rarerate ) {
        int option = UnityEngine.Random.Range( 0, 100 );
        if( option > 95 )       { this.option = 4; }
        else if( option > 85 )  { this.option = 3; }
        else if( option > 70 )  { this.option = 2; }
        else                    { this.option = 1; }
        this.rare++;
      }
    }

    this.equip  = 0;
    this.level  = 0;
    this.active = true;
    this.num    = 1;
    this.numItem= false;
    this.locked = false;
    questItem   = false;

    return;
  }

  /// <summary>
  /// itemrank is used directly as rank, so it must be 0 to 11 to stay inside paramBase and
  /// levelPrice. rare is itemrank/5, and the three other stats are zeroed.
  /// </summary>
  private void makeShopWepon( int kind, int itemrank ) {
    this.kind       = kind;
    this.rank       = itemrank;

    this.rare       = itemrank / 5;
    this.param[this.kind]   = UnityEngine.Random.Range( paramBase[this.kind, this.rank*2] , paramBase[this.kind, this.rank*2+1]+1 );
    for (int i = 0; i < 4; i++) {
      if ( i != this.kind ) {
        this.param[i] = 0;
      }
    }

    this.option   = 99;
    // Two separate 1-in-10 rolls must both hit, so about 1 shop item in 100 gets an option from 1
    // to 4.
    if (UnityEngine.Random.Range(0, 10) == 0 && UnityEngine.Random.Range(0, 10) == 1) {
      this.option = UnityEngine.Random.Range(1, 5);
      this.rare++;
    }

    this.id       = this.makeID();
    this.active   = true;
    this.equip    = 0;
    this.num      = 1;
    this.numItem  = false;
  }

  /// <summary>
  /// Joins whole Unix seconds, the current millisecond without padding and a two-digit counter. For
  /// example, millisecond 7 with idcount at 105 appends 7 and then 05. Within one millisecond the
  /// ids differ only by the counter, which cycles every 100 calls.
  /// </summary>
  public string makeID() {
    DateTime baseDateTime = new DateTime(1970, 1, 1, 0, 0, 0, 0);
    TimeSpan currentTimeSpan = DateTime.Now.ToUniversalTime() - baseDateTime;
    return Math.Floor(currentTimeSpan.TotalSeconds).ToString() + DateTime.Now.Millisecond + this.mkcount();
  }

  /// <summary>
  /// Increments the shared counter and returns its last two digits zero-padded: 7 gives 07 and 123
  /// gives 23.
  /// </summary>
  public string mkcount() {
    idcount++;
    return (idcount%100 < 10 ) ? "0" + (idcount%100).ToString() : (idcount%100).ToString();
  }

  public string getKind() {
    switch ( this.kind ) {
      case 0:   return  "ring";
      case 1:   return  "neck";
      case 2:   return  "sword";
      case 3:   return  "shield";
      default:  return  "none";
    }
  }

  /// <summary>
  /// Shows the item's own stat. Shields add the cut as a percent, so a cut rate of 0.25 shows
  /// [75%].
  /// </summary>
  public string getParam() {
    switch ( this.kind ) {
      case 0:   return  ""+this.getCritical();
      case 1:   return  ""+this.getHp();
      case 2:   return  ""+this.getAttack();
      case 3:   return  ""+this.getDeffence()+" ["+( ( 1.0f - this.getCutRate() ) * 100 )+"%]";
      default:  return  "";
    }
  }

  /// <summary>
  /// Same values as getParam, but the shield's cut goes on a second line as red Unity rich text.
  /// </summary>
  public string getParamForShop() {
    switch ( this.kind ) {
      case 0:   return  "" + this.getCritical();
      case 1:   return  "" + this.getHp();
      case 2:   return  "" + this.getAttack();
      case 3:   return  "" + this.getDeffence() + "\n<size=28><color=red>CUT " + ((1.0f - this.getCutRate()) * 100) + "%</color></size>";
      default:  return  "";
    }
  }

  /// <summary>
  /// The same display computed one upgrade level higher.
  /// </summary>
  public string getParamNext() {
    switch ( this.kind ) {
    case 0:   return  "+"+this.getCritical(1);
    case 1:   return  "+"+this.getHp(1);
    case 2:   return  "+"+this.getAttack(1);
    case 3:   return  "+"+this.getDeffence(1)+" ["+( ( 1.0f - this.getCutRate(1) ) * 100 )+"%]";
    default:  return  "";
    }
  }

  /// <summary>
  /// id -1 stands for the item's own kind. Any unknown id gives 0.
  /// </summary>
  public int getParamInt( int id ) {
    if( id == -1 ) {
      id = this.kind;
    }

    switch ( id ) {
      case 0:   return  this.getCritical();
      case 1:   return  this.getHp();
      case 2:   return  this.getAttack();
      case 3:   return  this.getDeffence();
      default:  return  0;
    }
  }

  /// <summary>
  /// Ring and neck map to 3, sword to 1, shield to 2 and every other kind to 0.
  /// </summary>
  public int getInventoryKind() {
    switch ( this.kind ) {
      case 0:   return 3;
      case 1:   return 3;
      case 2:   return 1;
      case 3:   return 2;
      default:  return 0;
    }
  }

  public int getCritical() {
    return (this.getCritical( 0 ));
  }

  /// <summary>
  /// Base plus option bonus, plus level+next only when the base is non-zero, so a zero stat stays
  /// zero.
  /// </summary>
  public int getCritical( int next ) {
    return  this.param[0] + this.getOption(0) + ( (this.param[0]!=0) ? this.level + next : 0);
  }

  public int getHp() {
    return (this.getHp( 0 ) );
  }

  /// <summary>
  /// Only here is the level term tripled: param 20, option 2 and level 3 give 20 + 4 + 9 = 33.
  /// </summary>
  public int getHp( int next ) {
    return  this.param[1] + this.getOption(1) + ( (this.param[1]!=0) ? this.level + next : 0) * 3;
  }

  public int getAttack() {
    return (this.getAttack( 0 ));
  }

  public int getAttack( int next ) {
    return  this.param[2] + this.getOption(2) + ( (this.param[2]!=0) ? this.level + next : 0);
  }

  public int getDeffence() {
    return (this.getDeffence( 0 ));
  }

  public int getDeffence( int next ) {
    return  this.param[3] + this.getOption(3) + ( (this.param[3]!=0) ? this.level + next : 0);
  }

  public float getCutRate() {
    return (this.getCutRate( 0 ));
  }

  /// <summary>
  /// Takes 0.01 per level off the rank's factor and stops at 0: rank 2 at level 5 gives 0.30 - 0.05
  /// = 0.25.
  /// </summary>
  public float getCutRate( int next ) {
    float cut = (cutParam[this.rank] - (( this.level + next ) / 100f));
    if( cut < 0 ) cut = 0;
    return cut;
  }

  /// <summary>
  /// Adds 10% of param[id] per option step, truncated: option 3 on 25 gives 7. 99 and any other
  /// value add 0.
  /// </summary>
  public int getOption( int id ) {
    switch ( this.option ) {
      case 1:   return (int)( this.param[id] * 0.1f );
      case 2:   return (int)( this.param[id] * 0.2f );
      case 3:   return (int)( this.param[id] * 0.3f );
      case 4:   return (int)( this.param[id] * 0.4f );
      default:  return 0;
    }
  }

	/// <summary>
	/// getPotion, getBom and getArrow return 1 when effect is 0, 1 or 2 respectively, and 0
	/// otherwise.
	/// </summary>
	public int getPotion() {
		if( effect == 0 )	return 1;
		else  return 0;
	}

	public int getBom() {
		if( effect == 1 )	return 1;
		else  return 0;
	}

	public int getArrow() {
		if( effect == 2 )	return 1;
		else  return 0;
	}

  /// <summary>
  /// Equipment reads GM.message at kind*12+rank+62 and adds a level suffix, so kind 2, rank 5,
  /// level 3 reads entry 91 followed by +3. Magic and gems use their own offsets, and other
  /// non-quest kinds give ---.
  /// </summary>
  public string getName() {
    if( questItem ) {
      return "<color=white>" + GM.questItem[this.kind-100].name + "</color>";
    }

    if ( this.kind < 4 ) {
      string   str1    = string.Empty;
      string   str2    = string.Empty;
      string   color   = "white";
      string   lvstr   = string.Empty;
      if( this.level > 0 ) {
        lvstr = " +" + this.level.ToString();
      }
      return "<color=" + color + ">" + str2 + GM.message[this.kind*12+this.rank+62] + str1  + lvstr + "</color>";
    }
    else if ( this.kind >= 10 && this.kind < 20 ) {
      return "<color=red>" + GM.message[8] + "</color> " + GM.message[100+this.kind];
    }
    else if ( this.kind >= 20 && this.kind < 23 ) {
      return "" + GM.message[ 187 + this.kind ] + GM.message[154 + this.level] + string.Empty;
    }

    return "---";
	}

	public string getDescription() {
		if( this.isMagic() ) {
			return GM.message[ 109+this.kind ];
		}
		
    return string.Empty;
  }

	/// <summary>
	/// Integer division throughout: equipment sells for an eighth of getPrice and other items for a
	/// fifth, so a gem priced 1000 sells for 200.
	/// </summary>
	public int getSellPrice() {
		if( questItem ) {
			return GM.questItem[this.kind-100].price;
		}
    int returnval = this.getPrice() / 5; //DIV5
    if( this.kind < 4 ) returnval = this.getPrice() / 8; //DIV8
    return returnval;
	}
  
	/// <summary>
	/// Any option adds 1500 and each level adds 100. The rank's levelPrice is then shifted from
	/// minus a quarter up to nearly plus a quarter by where the stat fell in its roll range, and
	/// 100 is added per rare.
	/// </summary>
	public int getPrice() {
    if ( this.kind < 4 ) {
	    int returnval = 0;

      if( this.option != 99 ) returnval += 500;  //optionアリ
      if( this.option != 99 ) returnval += 1000; //optionspecial
      returnval += this.level * 100;  //強化分

      // Example: kind 0 at rank 4 rolls 25 to 30, so stat 30 gives param 5 of range 6. 5/6 of 750
      // is 625, and 625 - 375 + 1500 + 100 for rare 1 gives 1850.
      int param = (this.param[this.kind] - paramBase[this.kind, this.rank*2]);
      int paramrange = (paramBase[this.kind, this.rank*2+1]+1) - paramBase[this.kind, this.rank*2];
      returnval += (int)(((float)param / paramrange) * ( levelPrice[this.rank] / 2 ) ) - ( levelPrice[this.rank] / 4) + levelPrice[this.rank] + (this.rare*100);
			
			// Kind 2 at rank 0 with stat 2 works out to 8 - 12 + 50 = 46, which is raised to 100.
			return returnval < 100 ? 100 : returnval;
    }
    else if ( this.kind >= 10 && this.kind < 20 ) {
      return this.kind * 50;
    }
    else if ( this.kind >= 20 && this.kind < 24 ) {
      // Indexed by level, so gem level must be 0 to 3.
      return gemPrice[this.level];
    }

    return 0;
  }

  public bool isMagic() {
    if( this.kind >= 10 && this.kind < 20 ) {
      return true;
    }
    return false;
  }

  public bool isGem() {
    if( this.kind >= 20 && this.kind <= 22 ) {
      return true;
    }
    return false;
  }

  /// <summary>
  /// target needs children named option and Image that carry UI Image components. The overlay is
  /// loaded and shown only when option is not 99.
  /// </summary>
  public void setItemImage( Transform target ) {
	 	if( this.option != 99 ) {
	      target.FindChild( "option" ).GetComponent<UnityEngine.UI.Image>().sprite = Resources.Load( "Items/item_option_" + this.option.ToString()     , typeof(Sprite) ) as Sprite;
	      target.FindChild( "option" ).gameObject.SetActive (true);
	  } else {
	     target.FindChild( "option" ).gameObject.SetActive (false);
	  }
	  setItemImageSimple( target );
  }

  /// <summary>
  /// Kinds outside these ranges keep whatever sprite Image already had, but Image is still
  /// activated.
  /// </summary>
  public void setItemImageSimple( Transform target ) {
    if ( this.kind < 4 ) {
			target.FindChild ( "Image" ).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("Items/item_" + this.getKind () + "_" + this.rank.ToString (), typeof(Sprite)) as Sprite;
    }
    else if ( this.kind >= 10 && this.kind < 20 ) {
			target.FindChild ( "Image" ).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("Items/magic" + (this.kind - 10).ToString (), typeof(Sprite)) as Sprite;
    }
    else if ( this.kind >= 20 && this.kind <= 22 ) {
			target.FindChild ( "Image" ).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("Items/gem" + (this.kind - 20).ToString () + "_" + this.level.ToString (), typeof(Sprite)) as Sprite;
    }
    else if ( this.kind >= 100 ) {
			target.FindChild ( "Image" ).GetComponent<UnityEngine.UI.Image> ().sprite = Resources.Load ("Items/drop_" + GM.questItem [this.kind - 100].imageNumber.ToString (), typeof(Sprite)) as Sprite;
    }

    target.FindChild( "Image" ).gameObject.SetActive (true);
  }
  
}
