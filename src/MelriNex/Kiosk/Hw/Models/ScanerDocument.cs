namespace MelriNex.Kiosk.Hw.Models;

/// <summary>
/// Объект, описывающий полученный документ.
/// </summary>
public record ScanerDocument
{
    /// <summary>
    /// The record's DocumentType property below is a string, not this enum.
    /// </summary>
    public enum DocumentTypes
    {
        /// <summary>
        /// Undefined is negative, so it never matches the zero default, which is NotSupported.
        /// </summary>
        Undefined = -1,
        NotSupported = 0,
        PassportRus = 1
    }

    /// <summary>
    /// Every field is nullable, so consumers must handle any of them being absent.
    /// </summary>
    public record DocumentFileds
    {
        // Наименование документа
        public string? DocumentName { get; set; }

        // Серия документа
        public string? DocumentSeries { get; set; }

        // Номер документа
        public string? DocumentNumber { get; set; }

        // Орган, выдавший документ
        public string? Authority { get; set; }

        // Код подразделения
        public string? AuthorityCode { get; set; }

        // Дата выдачи документа
        public DateOnly? DateOfIssue { get; set; }

        // Код страны, выдавшей документ
        public string? IssuingStateCode { get; set; }

        // Имя
        public string? GivenNames { get; set; }

        // Фамилия
        public string? Surname { get; set; }

        // Отчество
        public string? FathersName { get; set; }

        // Пол
        public string? Sex { get; set; }

        // Д.Р.
        public DateOnly? DateOfBirth { get; set; }

        // Место рождения
        public string? PlaceOfBirth { get; set; }

        // Код страны владельца
        public string? NationalityCode { get; set; }

        // Страница белого цвета документа
        public CreateFileResult? ScanPageWite { get; set; }

        // Страница с инфракрасным изображением документа
        public CreateFileResult? ScanPageIR { get; set; }

        // Страница с ультрафиолетовым изображением документа
        public CreateFileResult? ScanPageUV { get; set; }

        // Фотография документа
        public CreateFileResult? DocumentFacePhoto { get; set; }
    }

    /// <summary>
    /// Результат проверки бумаги матовой или глянцевой (тонкой).
    /// </summary>
    public bool? DullPaperCheckResult { get; set; }

    /// <summary>
    ///  Тип документа
    /// </summary>
    public string? DocumentType { get; set; }

    /// <summary>
    /// Данные документы
    /// </summary>
    public DocumentFileds Document { get; set; } = new DocumentFileds();
}
