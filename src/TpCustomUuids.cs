/*
 * Holds five fixed 128-bit UUIDs, named as one custom service and its control point, notification,
 * model and serial entries. They are parsed from text into public static Guid fields when the
 * class is first used, so callers can compare them directly with Guid values.
 */
using System;

namespace DalveVo
   {
   class TpCustomUuids
   {
   private const string strTpCustSvcUuid      = "393ce512-2d1f-11ea-978f-2e728ce88125";
   private const string strTpCustSvcContPtUuid= "393ce7c4-2d1f-11ea-978f-2e728ce88125";
   private const string strTpCustSvcNotifUuid = "393ce936-2d1f-11ea-978f-2e728ce88125";
   private const string strTpCustSvcModelUuid = "393cebd4-2d1f-11ea-978f-2e728ce88125";
   private const string strTpCustSvcSerialUuid= "393cea8a-2d1f-11ea-978f-2e728ce88125";

   public static Guid TpCustSvcUuid       = new Guid( strTpCustSvcUuid       );
   public static Guid TpCustSvcContPtUuid = new Guid( strTpCustSvcContPtUuid);
   public static Guid TpCustSvcNotifUuid  = new Guid( strTpCustSvcNotifUuid );
   public static Guid TpCustSvcModelUuid  = new Guid( strTpCustSvcModelUuid );
   public static Guid TpCustSvcSerialUuid = new Guid( strTpCustSvcSerialUuid);

   }
}
