/*
 * Wraps the promotion items passed back by a promotion service load.
 */
namespace EldeTo.Promotion
{
    public class PromotionResult
    {
        public PromotionItem[] promos;
    }
}
