using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.PR.DTO;


namespace Ufida.T.PR.BE
{
	/// <summary>
	/// Each of these entity classes only binds a promotion child DTO type to the business entity
	/// template, so all behaviour comes from the template.
	/// </summary>
	public class SalesPromotionDetail : BusinessEntityTemplate<SalesPromotionDetailDTO>
	{
		/// <summary>
		/// The parameterless constructor is kept public so the entity can be created without
		/// arguments.
		/// </summary>
		public SalesPromotionDetail()
		{
		}
	}
	
	public class SalesPromotionMemberType : BusinessEntityTemplate<SalesPromotionMemberTypeDTO>
	{
		public SalesPromotionMemberType()
		{
		}
	}
	
	public class SalesPromotionMultDetail : BusinessEntityTemplate<SalesPromotionMultDetailDTO>
	{
		public SalesPromotionMultDetail()
		{
		}
	}
	
	public class SalesPromotionStore : BusinessEntityTemplate<SalesPromotionStoreDTO>
	{
		public SalesPromotionStore()
		{
		}
	}
	
	public class SalesPromotionSubsDetail : BusinessEntityTemplate<SalesPromotionSubsDetailDTO>
	{
		public SalesPromotionSubsDetail()
		{
		}
	}
}
