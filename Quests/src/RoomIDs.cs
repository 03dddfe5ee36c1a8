// The house's room numbers: R rooms are inside the house, FY rooms are its yards.
public enum RoomIDs
{
    R01,
    R02,
    R03,
    R04,
    R05,
    R06,
    R07,
    R08,
    R09,
    R10,
    R11,
    R12,
    R13,
    R14,
    R15,
    R16,
    R17,
    FY01,
    FY02,
    FY03,
    FY04,
    FY05,
    FY06,
    FY07
}
