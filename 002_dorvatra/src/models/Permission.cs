using System;

namespace dorvatra.models
{
    /// <summary>
    /// Класс разрешения
    /// </summary>
    public class Permission
    {
        /// <summary>
        /// Наименование
        /// </summary>
        public String Name { get; set; }
        /// <summary>
        /// Мнемонический код разрешения
        /// </summary>
        public String Mnemo { get; set; }
        /// <summary>
        /// Активность разрешения
        /// </summary>
        public Boolean IsActive { get; set; }
        /// <summary>
        /// Конструктор
        /// </summary>
        public Permission()
        {
        }
    }
}
