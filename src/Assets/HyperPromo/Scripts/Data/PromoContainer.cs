/*
 * Wraps the downloaded promo list with a lookup by id and a filter for active promos, both kept in
 * list order.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Assets.HyperPromo.Scripts.Data
{
	[JsonObject]
	public class PromoContainer
	{
		public List<PromoData> Promos;

		/// <summary>
		/// Private, so instances come only from JSON or from CreateEmptyContainer, which supplies
		/// an empty list.
		/// </summary>
		[JsonConstructor]
		private PromoContainer()
		{
		}

		public static PromoContainer CreateEmptyContainer()
		{
			return new PromoContainer
			{
				Promos = new List<PromoData>()
			};
		}
        
		public PromoData GetPromoById(string promoId)
		{
			if (string.IsNullOrWhiteSpace(promoId))
			{
				return null;
			}
            
			return Promos.FirstOrDefault(data => data.UUID == promoId);
		}

		public List<PromoData> GetActivePromos()
		{
			return Promos.Where(data => data.IsActive).ToList();
		}
	}
}
