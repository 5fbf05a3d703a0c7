namespace FlashProg
{
    /// <summary>
    /// Describes the different programming applications that can be invokend.
    /// </summary>
    public enum ProgrammingAppFamilyEnum
    {
        /// <summary>
        /// Shares the Nrf6310Cli argument format in btnProgramFlash_Click.
        /// </summary>
        PyProg,
        Nrf6310Cli,
        NrfJProg
    }
}
