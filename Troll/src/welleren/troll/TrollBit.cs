/*
 * Fixed-size bit set packed 32 bits per uint, using a static table of powers of two shared by all
 * instances.
 */
using System;

namespace welleren.troll
{
    public class TrollBit
    {
		private uint[] buffer = null;

		public readonly int size = 0;		

		public TrollBit(int size)
		{
			this.size = size;
			// Rounds the length up to a whole slot: size 33 becomes 64, so two slots, while the
			// size field keeps 33.
			if (size % 32 > 0) size += 32 - size % 32;
			this.buffer = new uint[size / 32];

			if (pow2 == null)
			{
				pow2 = new uint[32];
				for (int i=0; i<32; i++) pow2[i] = (uint)Math.Pow(2, i);
			}
		}

		static uint[] pow2 = null;

		public bool this[int idx]
		{
			get
			{
				// Index 37 maps to slot 1, bit 5; indexes past size but inside the last slot are
				// not rejected.
				int slotID = idx / 32;
				int bitID = idx - slotID * 32;
				uint slot = this.buffer[slotID];

				return (slot & pow2[bitID]) != 0;
			}
			set
			{
				int slotID = idx / 32;
				int bitID = idx - slotID * 32;

				uint slot = this.buffer[slotID] & pow2[bitID];

				if (slot > 0 && !value)
				{
					this.buffer[slotID] -= pow2[bitID];
				} else
				if (slot == 0 && value)
				{
					this.buffer[slotID] |= pow2[bitID];
				}				
			}
		}

		/// <summary>
		/// True when both sets share a set bit; sets of different sizes give false.
		/// </summary>
		public bool and(TrollBit tb)
		{
			if (this.size != tb.size) return false;

			for (int i = 0; i < this.size; i++)
			if (this[i]==true && tb[i]==true) return true;

			return false;
		}

		public void do_or(TrollBit tb)
		{
			if (this.size != tb.size) return;
			for (int i = 0; i < this.size; i++)
			if (tb[i] == true) this[i] = true;
		}

    }
}
