/*
 * Member records the API returns: the membership card, a class the member attends, a spending item
 * and a notification.
 */
using System;

namespace DorroLix.API.Models
{
    public class Carteirinha
    {
        public string CodigoCarteirinha { get; set; }
        /// <summary>
        /// Nullable, so a card that comes back with no validity date still deserializes.
        /// </summary>
        public DateTime? Validade { get; set; }
        public string Titulo { get; set; }
        public string NomeCompleto { get; set; }
        public string Foto { get; set; }
    }

    public class Aula
    {
        public string Nome { get; set; }
        public string Turma { get; set; }
        public string Horario { get; set; }
        public string Professor { get; set; }
    }

    public class GastosItem
    {
        public string Descricao { get; set; }
        public DateTime Data { get; set; }
        public double Valor { get; set; }
    }

    public class Notification
    {
        /// <summary>
        /// NotificationsViewModel sends this Id to the API when the member taps the notification,
        /// then reloads the member's list to get its new state.
        /// </summary>
        public int Id { get; set; }
        public string Assunto { get; set; }
        public string Mensagem { get; set; }
        public DateTime Data { get; set; }
        public bool Lida { get; set; }
    }
}
