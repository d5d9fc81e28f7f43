// Stand-in for the club's REST API (http://127.0.0.1:5080/api/): answers computed from data.json
// and from what the app sent before (profiles, passwords, read marks, bookings, cargo maps; kept in memory).
using System.Globalization;
using System.Text;

record Usuario(string Nome = "", string Telefone1 = "", string Telefone2 = "", string Email1 = "", string Email2 = "",
    string Cep = "", string Cidade = "", string Bairro = "", string Endereco = "", string Complemento = "", string Numero = "",
    string Estado = "", string Senha = "", string Titulo = "", string Cpf = "");
record Atendimento(string Tipo, string Text);
record Endereco(string EnderecoCompleto);
record Jornal(string link);
record Club(int Id, string ClubName, string Email, List<Atendimento> ContatosClub, List<Endereco> EnderecosClub, List<Jornal> JornaisClub);
record BasicAPIResponse(bool Result, string Message);
record LoginResponse(bool Result, string Message, Usuario? UserInfo);
record Login(string? Titulo, string? Senha);
record SocioShort(string Titulo, string Nome);
record Carteirinha(string CodigoCarteirinha, DateTime? Validade, string Titulo, string NomeCompleto, string Foto);
record Aula(string Nome, string Turma, string Horario, string Professor);
record GastosItem(string Descricao, DateTime Data, double Valor);
record Notification(int Id, string Assunto, string Mensagem, DateTime Data) { public bool Lida { get; set; } }
record Material(string CodMaterial, string CodEntrada, string Descricao);
record Setor(string Cod, string Nome);
record Local(string Cod, string Nome, Setor? setor);
record MapaCarga(List<Material>? Materiais, Local? Local, string? Cpf);
record Hospede(string Nome, int Idade, string Tipo, double Valor);
record QuartoPousada(int Id, string Nome, string Descricao, int Capacidade, double Valor);
record AgendamentoPousada(string Titulo, List<Hospede>? Hospedes, QuartoPousada? Quarto1, QuartoPousada? Quarto2,
    DateTime DataEntrada, DateTime DataSaida, double ValorTotal);
record Convidado(string Nome, int Idade);
record LocalData(string Cod, string Nome, string Setor);
record MatData(string CodMaterial, string Descricao, List<string> Entradas);
record Funcionario(string Cpf, string Nome);
class Pessoa
{
    public Usuario Perfil { get; set; } = new();
    public string Responsavel { get; set; } = "";
    public int Idade { get; set; }
    public string Cartao { get; set; } = "";
    public DateTime? Validade { get; set; }
    public int LimiteQuartos { get; set; }
    public List<Aula> Aulas { get; set; } = [];
    public List<GastosItem> Gastos { get; set; } = [];
    public List<Notification> Notificacoes { get; set; } = [];
    public List<Convidado> Convidados { get; set; } = [];
}
record Data(Club Club, Dictionary<string, string> Imagens, Dictionary<string, string> Agenda, List<Pessoa> Socios,
    List<Notification> Avisos, List<QuartoPousada> Quartos, Dictionary<int, int> Quantidade, List<int> Faixas,
    Dictionary<string, List<double>> Precos, List<Setor> Setores, List<LocalData> Locais, List<MatData> Materiais,
    List<Funcionario> Funcionarios);

static class Api
{
    public static Data D = null!;
    public static readonly List<AgendamentoPousada> Reservas = [];
    public static readonly object L = new();
    static readonly List<string> Mapas = [];
    static readonly IResult NotFound = Results.NotFound();
    static readonly string[] DateFormats = ["dd/MM/yyyy", "dd/MM/yyyy HH:mm:ss", "d/M/yyyy", "d/M/yyyy H:mm:ss", "yyyy-MM-dd"];

    public static Pessoa? P(string? t) => D.Socios.FirstOrDefault(s => s.Perfil.Titulo == t);
    static Pessoa Holder(Pessoa p) => P(p.Responsavel) ?? p;
    static IEnumerable<Pessoa> Family(Pessoa h) => D.Socios.Where(s => s.Responsavel == h.Perfil.Titulo).Prepend(h);
    static SocioShort Short(Pessoa p) => new(p.Perfil.Titulo, p.Perfil.Nome);
    static IResult Ok(bool r, string m) => Results.Json(new BasicAPIResponse(r, m));
    static IResult Or404(object? v) => v is null ? NotFound : Results.Json(v);
    static IResult Bool(bool b) => Results.Json(b ? "true" : "false");
    static bool Day(string? s, out DateTime d)
    {
        var ok = DateTime.TryParseExact(s?.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out d);
        d = d.Date;
        return ok;
    }
    static int Num(string? s) => int.TryParse(s, out var n) ? n : 0;
    static Usuario Clean(Usuario u)
    {
        foreach (var p in typeof(Usuario).GetProperties()) if (p.GetValue(u) == null) p.SetValue(u, "");
        return u;
    }
    /// <summary>A field the member has not filled goes out as null, as an absent column does.</summary>
    static Usuario Absent(Usuario u)
    {
        foreach (var p in typeof(Usuario).GetProperties()) if ((string?)p.GetValue(u) == "") p.SetValue(u, null);
        return u;
    }
    // Rooms of that id held on night d by stored bookings (all but booking `skip`).
    static int Held(int room, DateTime d, bool entrada, int skip) => Reservas
        .Where((r, i) => i + 1 != skip && (entrada ? r.DataEntrada.Date <= d && d < r.DataSaida.Date : r.DataEntrada.Date < d && d <= r.DataSaida.Date))
        .Sum(r => (r.Quarto1?.Id == room ? 1 : 0) + (r.Quarto2?.Id == room ? 1 : 0));

    public static void Map(WebApplication app)
    {
        var api = app.MapGroup("/api").RequireHost("*:5080").AddEndpointFilter(async (c, next) =>
            c.HttpContext.GetRouteValue("club") is string id && id != D.Club.Id.ToString() ? NotFound : await next(c));

        api.MapGet("club", () => D.Club);
        api.MapPost("club/login", (Login b) => P(b.Titulo) is { } p && p.Perfil.Senha != "" && p.Perfil.Senha == b.Senha
            ? new LoginResponse(true, "Bem-vindo, " + p.Perfil.Nome, Absent(p.Perfil with { Senha = "" }))
            : new LoginResponse(false, "Título ou senha inválidos", null));
        api.MapGet("club/novasenha/{titulo}", (string titulo) =>
        {
            if (P(titulo) is not { } p) return Ok(false, "Título não encontrado");
            var to = p.Perfil.Email1;
            if (to == "") return Ok(false, "Não há e-mail cadastrado para este título; procure a secretaria do clube");
            var pw = Random.Shared.Next(100000, 1000000).ToString();
            lock (L) p.Perfil = p.Perfil with { Senha = pw };
            Mail.Send("noreply@club.example", to, "Nova senha",
                $"Olá, {p.Perfil.Nome}.\n\nSua nova senha de acesso ao aplicativo do {D.Club.ClubName} (título {titulo}) é: {pw}\n");
            return Ok(true, "Nova senha enviada para " + to);
        });
        api.MapGet("club/imagem/{name}", (string name) => Or404(D.Imagens.GetValueOrDefault(name)));
        api.MapGet("club/agenda/{mm}/{yyyy}", (int mm, int yyyy) => Or404(D.Agenda.GetValueOrDefault($"{mm:00}/{yyyy}")));

        api.MapGet("socio/{club}/relatedTo/{titulo}", (string titulo) => P(titulo) is { } p ? Results.Json(Family(Holder(p)).Select(Short)) : NotFound);
        api.MapPost("socio/{club}/update", (Usuario u) =>
        {
            u = Clean(u);
            if (P(u.Titulo) is not { } p) return NotFound;
            if (u.Nome.Trim() == "") return Ok(false, "Informe o nome");
            if (new[] { u.Email1, u.Email2 }.Any(e => e != "" && !e.Contains('@'))) return Ok(false, "E-mail inválido");
            lock (L) p.Perfil = u with { Senha = p.Perfil.Senha, Cpf = u.Cpf == "" ? p.Perfil.Cpf : u.Cpf };
            return Ok(true, "Dados atualizados com sucesso");
        });
        api.MapPost("socio/{club}/socio", (Usuario u) =>
        {
            u = Clean(u);
            if (P(u.Titulo) is not { } p) return NotFound;
            if (u.Senha.Length < 4) return Ok(false, "A senha deve ter pelo menos 4 caracteres");
            lock (L) p.Perfil = p.Perfil with { Senha = u.Senha };
            return Ok(true, "Senha alterada com sucesso");
        });

        api.MapGet("notify/{club}", (int? start, int? count) =>
            D.Avisos.OrderByDescending(n => n.Data).Skip(Math.Max(0, start ?? 0)).Take(count ?? int.MaxValue));
        api.MapGet("notify/{club}/{titulo}", (string titulo) => Or404(P(titulo)?.Notificacoes.OrderByDescending(n => n.Data)));
        api.MapGet("notify/{club}/{titulo}/{id:int}", (string titulo, int id) =>
        {
            if (P(titulo)?.Notificacoes.FirstOrDefault(n => n.Id == id) is not { } n) return NotFound;
            n.Lida = true;
            return Ok(true, "Notificação marcada como lida");
        });
        api.MapGet("aulas/{club}/{titulo}", (string titulo) => Or404(P(titulo)?.Aulas));
        api.MapGet("carteirinha/{club}/{titulo}", (string titulo, HttpRequest r) => P(titulo) is { Cartao: not "" } p
            ? Results.Json(new Carteirinha(p.Cartao, p.Validade, p.Perfil.Titulo, p.Perfil.Nome, $"{r.Scheme}://{r.Host}/fotos/{p.Perfil.Titulo}.png"))
            : NotFound);
        app.MapGet("/fotos/{titulo}.png", (string titulo) => P(titulo) is null ? NotFound
            : Results.File(Convert.FromBase64String(D.Imagens["foto"]), "image/png")).RequireHost("*:5080");
        api.MapGet("meusgastos/{club}/{kind}/{titulo}/{ym}", (string kind, string titulo, string ym) =>
            Or404(P(titulo)?.Gastos.Where(g => kind == "gastos" && g.Data.ToString("yyyy-MM") == ym).OrderBy(g => g.Data)));

        Funcionario? Func(string? cpf) => D.Funcionarios.FirstOrDefault(f => f.Cpf == cpf);
        api.MapGet("material/{club}/funcionario/{cpf}", (string cpf) => Results.Json(Func(cpf)?.Nome ?? ""));
        api.MapGet("material/{club}/setores", () => D.Setores);
        api.MapGet("material/{club}/locais/{cod}", (string cod) => D.Setores.FirstOrDefault(s => s.Cod == cod) is { } s
            ? Results.Json(D.Locais.Where(l => l.Setor == cod).Select(l => new Local(l.Cod, l.Nome, s))) : NotFound);
        api.MapGet("material/{club}/etiqueta", (string? codigo) =>
        {
            var c = codigo?.Trim() ?? "";
            var i = c.LastIndexOf('-');
            var m = i < 0 ? null : D.Materiais.FirstOrDefault(x => x.CodMaterial == c[..i] && x.Entradas.Contains(c[(i + 1)..]));
            return m == null ? Results.Text("null", "application/json") : Results.Json(new Material(m.CodMaterial, c[(i + 1)..], m.Descricao));
        });
        api.MapPost("material/{club}/mapacarga", (MapaCarga b, HttpRequest r) =>
        {
            if (Func(b.Cpf) is not { } f || b.Materiais is not { Count: > 0 })
                return Results.BadRequest(new BasicAPIResponse(false, "Lista vazia ou funcionário desconhecido"));
            var sb = new StringBuilder($"Mapa de carga - {D.Club.ClubName}\nEmitido em: {DateTime.Now:dd/MM/yyyy HH:mm}\n")
                .Append($"Funcionário: {f.Nome} (CPF {f.Cpf})\nLocal: {b.Local?.Cod} {b.Local?.Nome} (setor {b.Local?.setor?.Cod} {b.Local?.setor?.Nome})\n")
                .Append($"Materiais ({b.Materiais.Count}):\n");
            foreach (var m in b.Materiais) sb.Append($"  {m.CodMaterial}-{m.CodEntrada}  {m.Descricao}\n");
            int n;
            lock (L) { Mapas.Add(sb.ToString()); n = Mapas.Count; }
            return Results.Json($"{r.Scheme}://{r.Host}/mapacarga/{n}");
        });
        app.MapGet("/mapacarga/{n:int}", (int n) => n >= 1 && n <= Mapas.Count
            ? Results.Text(Mapas[n - 1], "text/plain; charset=utf-8") : NotFound).RequireHost("*:5080");

        api.MapGet("pousada/{club}/GetHospedes/titulo", (string titulo) =>
        {
            if (P(titulo) is not { } p) return NotFound;
            var h = Holder(p);
            return Results.Json(Family(h).Select(x => new Hospede(x.Perfil.Nome, x.Idade, x == h ? "Sócio" : "Dependente", 0))
                .Concat(h.Convidados.Select(c => new Hospede(c.Nome, c.Idade, "NãoSócio", 0))));
        });
        api.MapGet("pousada/{club}/GetAllQuartos/filtros", (string? filtros) => D.Quartos.Where(q => string.IsNullOrWhiteSpace(filtros)
            || q.Nome.Contains(filtros.Trim(), StringComparison.OrdinalIgnoreCase) || q.Descricao.Contains(filtros.Trim(), StringComparison.OrdinalIgnoreCase)));
        api.MapGet("pousada/{club}/GetValorPousadaPorIdadeETipo/idade/tipo", (int idade, string tipo) =>
            D.Precos.TryGetValue(tipo, out var v) ? Results.Json(v[Math.Max(0, D.Faixas.FindLastIndex(f => f <= idade))]) : NotFound);
        api.MapGet("pousada/{club}/IsQuartoDisponivel", (int idquarto, int? qtdquarto, string data, bool? isEntrada, string? idRemarcacao) =>
        {
            if (!D.Quantidade.TryGetValue(idquarto, out var max)) return NotFound;
            if (!Day(data, out var d)) return Results.BadRequest();
            lock (L) return Bool(Held(idquarto, d, isEntrada ?? true, Num(idRemarcacao)) + (qtdquarto ?? 1) <= max);
        });
        api.MapGet("pousada/{club}/SocioPodeAlugar", (string data, bool? entrada, int? limite, string titulo, string? idRemarcacao) =>
        {
            if (P(titulo) is not { } p) return NotFound;
            if (!Day(data, out var d)) return Results.BadRequest();
            if (d < DateTime.Today) return Bool(false);
            var h = Holder(p);
            lock (L)
            {
                var held = Reservas.Where((r, i) => i + 1 != Num(idRemarcacao) && r.DataSaida.Date >= DateTime.Today && P(r.Titulo) is { } q && Holder(q) == h)
                    .Sum(r => r.Quarto2 == null ? 1 : 2);
                return Bool(held + (limite ?? 1) <= h.LimiteQuartos);
            }
        });
        api.MapPost("pousada/{club}/InsertAgendamentoPousada", (AgendamentoPousada b) =>
        {
            QuartoPousada? Room(QuartoPousada? q) => q == null ? null : D.Quartos.FirstOrDefault(x => x.Id == q.Id);
            DateTime a = b.DataEntrada.Date, z = b.DataSaida.Date;
            if (P(b.Titulo) == null || b.Hospedes is not { Count: > 0 } || Room(b.Quarto1) == null || z <= a || b.Quarto2 != null && Room(b.Quarto2) == null)
                return 0;
            lock (L)
            {
                foreach (var g in new[] { b.Quarto1!, b.Quarto2 }.OfType<QuartoPousada>().GroupBy(q => q.Id))
                    for (var d = a; d < z; d = d.AddDays(1))
                        if (Held(g.Key, d, true, 0) + g.Count() > D.Quantidade.GetValueOrDefault(g.Key)) return 0;
                Reservas.Add(b with { Quarto1 = Room(b.Quarto1), Quarto2 = Room(b.Quarto2) });
                return Reservas.Count;
            }
        });
    }
}
