namespace Banners.Model
{
    /// <summary>
    /// Restored by the NewsBannerController constructor so the last message can be rebuilt with the
    /// same text index and update type.
    /// </summary>
    public class NewsBannerState
    {
        /// <summary>
        /// Количество непрочитанных новостей о новых сортах
        /// </summary>
        public int UnreadedStrainsNewsCount;

        /// <summary>
        /// Уровень последнего запроса на новость о новом сорте - для формирования отложенных
        /// при переходе игрока на следующий левел.
        /// </summary>
        public int LastUnlockedStrainLevel;

        /// <summary>
        /// Индекс последней сгенерированной полосы. Чтобы показ одинаковых новостей чередовался.
        /// </summary>
        public int LastGeneratedTextID;

        /// <summary>
        /// Последний тип запроса на новость, оставшийся незавершенным.
        /// Например, закрыли приложение за пару минут до наступления конца дня.
        /// </summary>
        public MarketDemandUpdateType LastUpdateType;
    }
}
