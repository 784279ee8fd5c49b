namespace EldeTo.News
{
    /// <summary>
    /// A news feed service; none is part of this game.
    /// </summary>
    public interface INewsService : IBaseService
    {
    }
}
