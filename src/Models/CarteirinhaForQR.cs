/*
 * Reduced membership-card data carrying only the fields put into a QR code: code, expiry, member
 * number and full name.
 */
using System;

namespace DorroLix.Models
{
    public class CarteirinhaForQR
    {
        public string CodigoCarteirinha { get; set; }
        public DateTime? Validade { get; set; }
        public string Titulo { get; set; }
        public string NomeCompleto { get; set; }

        /// <summary>
        /// Copies the four fields from the API card. A null card is accepted and leaves every
        /// property null instead of throwing.
        /// </summary>
        public CarteirinhaForQR(API.Models.Carteirinha card)
        {
            CodigoCarteirinha = card?.CodigoCarteirinha;
            Validade = card?.Validade;
            Titulo = card?.Titulo;
            NomeCompleto = card?.NomeCompleto;
        }
    }
}
