/*
 * Generic pool contract: Rent hands out a T array for minimumLength, and Return takes it back.
 */
namespace Newtonsoft.Json
{
	public interface IArrayPool<T>
	{
		T[] Rent(int minimumLength);

		void Return(T[] array);
	}
}
