using System;

namespace Belroza.Mobile.UI.Models.Queries
{
    /// <summary>
    /// Display settings for a brief panel entry.
    /// </summary>
    public class AccountBriefPanelSetting
    {
        /// <summary>
        /// Imagen fuente
        /// </summary>
        public string Source { get; set; }

        /// <summary>
        /// Color en hex
        /// </summary>
        public string Color { get; set; }

        /// <summary>
        /// Acción disparada por le label
        /// </summary>
        public EventHandler Event { get; set; }

        /// <summary>
        /// Desactiva el botón var mas como pedido para enviar o cancelar ordenes
        /// </summary>
        public bool DoAction { get; set; }
    }
}
