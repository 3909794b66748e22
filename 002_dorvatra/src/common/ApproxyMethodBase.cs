namespace dorvatra.common
{
    /// <summary>
    /// Базовый класс для всех аппроксимаций
    /// </summary>
    public abstract class ApproxyMethodBase
    {
        // Минимальное значение Z в диапазоне значений скважины
        protected double minZ;
        // Максимальное значение Z в диапазоне значений скважины
        protected double maxZ;
        // Номер группы скважин
        protected int groupNum = 1;

        /// <summary>
        /// Protected so only derived approximations construct it. The group number starts at 1.
        /// </summary>
        protected ApproxyMethodBase()
        {
        }
    }
}
