/*
 * Turns items and attributes into combat numbers: weapon damage, armor bonus, bare-hand damage and
 * fireball damage. calcul_item is the dispatcher; it picks the armor formula for item type 8 and
 * otherwise chooses str or dex before calling calcul_weapon. Damage grows by 20% per level from a
 * reference value, and compose gives that growth in general form.
 */
using welleren.troll;
using welleren.soulsrescue.roguelike.item;


namespace welleren.soulsrescue.roguelike.life
{
	class Calcul
	{
		/// <summary>
		/// This table is indexed by quality-1, so item quality must be 1 to 3.
		/// </summary>
		private static readonly float[]	QUALITY_RATIO	= new float[3] { 0.78f, 0.88f, 1.00f };
		private const int			REF_DMG_HAND			= 3;
		private const int			REF_DMG					= 23;
		private const float			RANGE_MUL				= 0.75f;
		private const int			TYPE_CLOSE				= 7;
		private const int			TYPE_ARMOR				= 8;
		private const int			TYPE_RANGED				= 14;
		private const float			STEP					= 0.20f;
		
		
		public static float calcul_weapon(Item item, TurnEntity entity, string attr)
		{
			double skill_qty		= entity[attr].Tempo;
			ItemDesc id				= item.ItemType.ItemDesc;
			int level				= id.level;
			// Example: level 1, quality 3 and skill 10 give add_skill = 10/5+0.5 = 2.5 and damage
			// 23*1.0*2.5 = 57.5, which Convert.ToInt32 rounds to 58; a ranged weapon gets
			// 57.5*0.75 = 43.125, returned as 43.
			double add_skill		= (skill_qty / (level+4)) + 0.5;			
			
			double dmg				= REF_DMG * System.Math.Pow(1.2f, level-1);
			dmg						*= QUALITY_RATIO[id.quality-1];
			
			dmg *= add_skill;
			
			if (id.item_type==TYPE_RANGED)
				dmg					*= RANGE_MUL;
			
			return System.Convert.ToInt32(dmg);
		}
		
		
		public static float calcul_armor(Item item, TurnEntity entity, string attr)
		{
			ItemDesc id				= item.ItemType.ItemDesc;
			int add					= (int) entity[attr].Tempo;
			// The skill is shifted so that 4 maps to 0. Example: def 7 gives add 3, and at level 2
			// the bonus is min(0.6*3/2-0.3, 0.30) = 0.30, so an fx_qty[0] of 10 becomes 13; def 4
			// gives -0.3 and turns 10 into 7.
			add						-= 5;
			add++;
			
			float max				= 0.6f;
			float min				= -0.3f;
			
			int level				= id.level;
			
			float percent_add		= System.Math.Min((max*add/level)+min, 0.30f);
			
			float add_raw			= id.fx_qty[0];
			add_raw					+= add_raw*percent_add;
			
			
			return add_raw;
		}
		
		
		public static float calcul_no_weapon(TurnEntity entity, string attr)
		{
			// Example: an attribute value of 2 gives 3*1.44 = 4.32, returned as 4.
			double dmg				= REF_DMG_HAND * System.Math.Pow(1.2f, entity[attr].iValue);
			
			return System.Convert.ToInt32(dmg);
		}
		
		
		public static float calcul_item(Item item, TurnEntity entity)
		{
			ItemDesc id				= item.ItemType.ItemDesc;
			string attr				= "str";
						
			if (id.item_type==TYPE_ARMOR)
			{
				return calcul_armor(item, entity, "def");
			}
			else
			{
				if (id.item_type==TYPE_CLOSE && id.item_utype==1)
					attr			= "dex";
				else if (id.item_type==TYPE_RANGED && id.item_utype==0)
					attr			= "dex";
				
				return calcul_weapon(item, entity, attr);
			}
		}
		
		
		public static float compose(float reference, float step, int count)
		{
			// Example: compose(23, 0.2, 3) = 23*1.2^2 = 33.12; a count of 1 returns the reference
			// unchanged.
			return (float) ( reference * System.Math.Pow(1.0+step, count-1) );
		}


		public static float fireball(TurnEntity from, TurnEntity target)
		{
			float dmg				= 0;
			
			// Monsters use their stored atk_ranged value directly, while any other caster derives
			// damage from its level and int.
			if (from is Monster)
			{
				dmg					= from["atk_ranged"].fValue;
			}
			else
			{
				dmg					= compose(REF_DMG, STEP, from["level"].iValue);
				
				// Example: level 1 and int 10 give 23 * 2.5 * 0.94 = 54.05.
				float add_skill		= ( from["int"].iValue / (from["level"].fValue+4) ) + 0.5f;
				dmg					*= add_skill;
				
				dmg					*= 0.94f;
			}
			
			if (target is Player)
			{
				Attribut will		= target["will"];
				int value			= will.iValue;
				
				// A player's will scales damage taken: below 5 adds 5%, exactly 5 changes nothing,
				// and each point above 5 removes 10%, so will 7 multiplies by 0.8 and will 15
				// brings the factor to 0.
				if (value<5)
					dmg				*= 1.05f;
				else if (value>5)
					dmg				*= 1.0f -((value-5)*0.1f);
			}
			
			return dmg;
		}
		
		
		
		
		
	}
}
