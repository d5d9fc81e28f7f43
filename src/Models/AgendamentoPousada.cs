/*
 * Booking data for the inn: guests with their age, kind and price, up to two rooms, the stay's
 * entry and exit and the total; Storage keeps one of these.
 */
using System;
using System.Collections.Generic;

namespace DorroLix.Models
{
    public class Hospede
    {
        public string Nome { get; set; }
        public int Idade { get; set; }
        public string Tipo { get; set; }
        public double Valor { get; set; }
    }

    public class QuartoPousada
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Descricao { get; set; }
        public int Capacidade { get; set; }
        public double Valor { get; set; }
    }

    public class AgendamentoPousada
    {
        public string Titulo { get; set; }
        /// <summary>
        /// Starts as an empty list, so guests can be added without a null check.
        /// </summary>
        public List<Hospede> Hospedes { get; set; } = new List<Hospede>();
        public QuartoPousada Quarto1 { get; set; }
        public QuartoPousada Quarto2 { get; set; }
        public DateTime DataEntrada { get; set; }
        public DateTime DataSaida { get; set; }
        public double ValorTotal { get; set; }
    }
}
